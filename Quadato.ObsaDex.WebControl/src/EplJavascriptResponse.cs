/*
 * Copies a CefSharp script response's result, message and success flag into this library's own
 * type.
 */
using CefSharp;

namespace Quadato.ObsaDex.WebControl
{
    public class EplJavascriptResponse : JavascriptResponse
    {
        public EplJavascriptResponse(JavascriptResponse response)
        {
            Result = response.Result;
            Message = response.Message;
            Success = response.Success;
        }
    }
}
