/*
 * Lets page scripts report the outcome of a run by calling SetSuccess or SetFailure. COM
 * visibility with a dual class interface gives scripts a dispatch interface to call these members
 * on.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadato.IxmeZo.EC.SilentMode
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class JavascriptCompletionHandler
    {

        public bool Success { get; set; }
        public string message { get; set; }

        public void SetSuccess()
        {
            Success = true;
        }

        public void SetFailure(string jsStack)
        {
            Success = false;
            if (jsStack != null)
            {
                var tempMsg = jsStack.Split('\n');
                // Keeps only the first two lines of the stack, joined with nothing between them.
                // Example: "Error: x\n    at f" gives "Error: x    at f". A null stack leaves
                // message as it was.
                message = tempMsg.Length > 1 ? tempMsg[0] + tempMsg[1] : jsStack;
            }
        }
    }
}
