/*
 * Runs a script function that page script handed to the host side and returns its value or error
 * as a response object. Every call goes through the WebView2 control's dispatcher, so the target
 * is only touched on the control's thread.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.Wpf;
using Quadato.ObsaDex.WebView2WebControl.HostObjects;

namespace Quadato.ObsaDex.WebView2WebControl.Internals
{
    /// <summary>
    /// Calls a script function that page script handed to a host object (a dispatch object) on the control's thread.
    /// </summary>
    public class JavascriptCallbackProxy : IJavascriptCallback
    {
        private readonly WebView2 m_Control;
        private readonly object m_Target;

        public JavascriptCallbackProxy(WebView2 control, object target)
        {
            m_Control = control;
            m_Target = target;
        }

        public Task<EplJavascriptResponse> ExecuteAsync(params object[] args)
        {
            return m_Control.Dispatcher.InvokeAsync(() =>
            {
                try
                {
                    // An empty member name with InvokeMethod calls the dispatch object's default
                    // member, which runs the function itself. Any exception becomes a response
                    // with Success false and its message, so the returned task does not fault
                    // because of the script call.
                    var result = m_Target.GetType().InvokeMember(string.Empty, BindingFlags.InvokeMethod, null, m_Target, args);
                    return new EplJavascriptResponse { Result = result, Success = true };
                }
                catch (Exception ex)
                {
                    return new EplJavascriptResponse { Message = ex.Message, Success = false };
                }
            }).Task;
        }
    }
}
