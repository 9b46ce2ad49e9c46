/*
 * COM-visible holder through which page script, via a host object, leaves a result string that the
 * offscreen runner polls and then clears.
 */
using System.Runtime.InteropServices;

namespace Quadato.IxmeZo.EC
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class SilentModeHandler
    {
        private string _result;
        public void SetResult(string result)
        {
            _result = result;
        }

        public string GetResult()
        {
            return _result;
        }
    }
}
