namespace Quadato.ObsaDex.WebControl
{
    public class EplJavascriptCallback
    {
        private readonly CefSharp.IJavascriptCallback m_originalCallback;

        internal EplJavascriptCallback(CefSharp.IJavascriptCallback callback)
        {
            m_originalCallback = callback;
        }

        public System.Threading.Tasks.Task<EplJavascriptResponse> ExecuteAsync(params object[] parms)
        {
            return System.Threading.Tasks.Task.FromResult(new EplJavascriptResponse(m_originalCallback.ExecuteAsync(parms).Result));
        }

        public System.Threading.Tasks.Task<EplJavascriptResponse> ExecuteWithTimeoutAsync(System.TimeSpan? timeout, params object[] parms)
        {
            return System.Threading.Tasks.Task.FromResult(new EplJavascriptResponse(m_originalCallback.ExecuteWithTimeoutAsync(timeout, parms).Result));
        }

        public long Id => m_originalCallback.Id;
        public bool CanExecute => m_originalCallback.CanExecute;
    }
}
