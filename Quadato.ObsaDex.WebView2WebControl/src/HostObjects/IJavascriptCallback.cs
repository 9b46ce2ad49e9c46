using System.Threading.Tasks;

namespace Quadato.ObsaDex.WebView2WebControl.HostObjects
{
    /// <summary>
    /// A script function the host calls back.
    /// </summary>
    public interface IJavascriptCallback
    {
        Task<EplJavascriptResponse> ExecuteAsync(params object[] args);
    }
}
