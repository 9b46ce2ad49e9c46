/*
 * Runs a named action on the application's main thread for script callers, either blocking until
 * the dispatcher returns or queuing it without waiting.
 */
using CefSharp;
using System.Windows;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.Net;

namespace Quadato.ObsaDex.WebControl
{
    partial class ActionExecutor
    {
        public bool callActionSync(string strAction)
        {
            var res = false;
            var oCtx = EMainThreadDispatcher.ExecuteInMainThreadSync(callActionInMainThreadSync, strAction);
            // True means only that the dispatcher returned a non-null context; the action's own
            // outcome is not examined.
            if (oCtx != null)
            {
                res = true;
            }
            return res;
        }

        public void callActionAsync(string strAction)
        {
            EMainThreadDispatcher.ExecuteInMainThreadAsync(callActionInMainThreadAsync, strAction);
        }
    }
}
