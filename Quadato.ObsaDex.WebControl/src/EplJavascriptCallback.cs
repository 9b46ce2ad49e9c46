/*
 * Wraps a CefSharp script callback so callers invoke it and get results back as
 * EplJavascriptResponse copies; Id and CanExecute read straight through to the wrapped callback.
 */
namespace Quadato.ObsaDex.WebControl
{
    public class EplJavascriptCallback
    {
        private readonly CefSharp.IJavascriptCallback m_originalCallback;

        /// <summary>
        /// Internal, so only code in this assembly can create a wrapper.
        /// </summary>
        internal EplJavascriptCallback(CefSharp.IJavascriptCallback callback)
        {
            m_originalCallback = callback;
        }

        public async System.Threading.Tasks.Task<EplJavascriptResponse> ExecuteAsync(params object[] parms)
        {
            // ConfigureAwait(false) lets the continuation resume on any thread, since building the
            // response needs no UI context.
            return new EplJavascriptResponse(await m_originalCallback.ExecuteAsync(parms).ConfigureAwait(false));
        }

        public async System.Threading.Tasks.Task<EplJavascriptResponse> ExecuteWithTimeoutAsync(System.TimeSpan? timeout, params object[] parms)
        {
            return new EplJavascriptResponse(await m_originalCallback.ExecuteWithTimeoutAsync(timeout, parms).ConfigureAwait(false));
        }

        public long Id => m_originalCallback.Id;
        public bool CanExecute => m_originalCallback.CanExecute;
    }
}
