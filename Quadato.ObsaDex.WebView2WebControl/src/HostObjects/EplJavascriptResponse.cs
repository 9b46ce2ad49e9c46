/*
 * Response from a page script callback: its result, a message and whether it succeeded.
 */
namespace Quadato.ObsaDex.WebView2WebControl.HostObjects
{
    public class EplJavascriptResponse
    {
        public object Result { get; set; }
        public string Message { get; set; }
        public bool Success { get; set; }
    }
}
