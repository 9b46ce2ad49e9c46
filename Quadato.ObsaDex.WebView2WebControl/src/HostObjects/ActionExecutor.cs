/*
 * COM-visible host object that runs a host action from a command line on the main thread through
 * EMainThreadDispatcher. The text is split into whitespace-separated tokens, where double-quoted
 * parts keep their spaces and lose their quotes. The first token names the action, and every later
 * token becomes a parameter of an ActionCallingContext.
 */
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.Net;

namespace Quadato.ObsaDex.WebView2WebControl.HostObjects
{
    /// <summary>
    /// Host object "actionExecutor": page script runs a host action given as a command line
    /// "ActionName /Param:value ..." on the main thread.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class ActionExecutor
    {
        public bool callActionSync(string strAction)
        {
            var res = false;
            // Waits for the main thread; a non-null context means the action succeeded.
            var oCtx = EMainThreadDispatcher.ExecuteInMainThreadSync(callActionInMainThreadSync, strAction);
            if (oCtx != null)
            {
                res = true;
            }
            return res;
        }

        public void callActionAsync(string strAction)
        {
            // Queues the same work and returns at once, so its success is not reported.
            EMainThreadDispatcher.ExecuteInMainThreadAsync(callActionInMainThreadSync, strAction);
        }

        /// <returns>The calling context when the action succeeded, null otherwise.</returns>
        private object callActionInMainThreadSync(object oCommandLine)
        {
            // Example: Act /Name:"a b" /Flag gives the tokens Act, /Name:a b and /Flag.
            var tokens = Regex.Matches(oCommandLine as string ?? "", "(?:\"[^\"]*\"|[^\\s\"])+").Cast<Match>().Select(m => m.Value.Replace("\"", "")).ToList();
            var oCtx = new ActionCallingContext();
            foreach (var token in tokens.Skip(1))
            {
                // Splits only at the first colon: "/Time:10:30" gives Time = "10:30", and a token
                // without a colon, such as "/Flag", gives an empty value.
                var parts = token.TrimStart('/').Split(new[] { ':' }, 2);
                oCtx.AddParameter(parts[0], parts.Length > 1 ? parts[1] : "");
            }
            // An empty command line runs the action name "".
            return new CommandLineInterpreter().Execute(tokens.FirstOrDefault() ?? "", oCtx) ? oCtx : null;
        }
    }
}
