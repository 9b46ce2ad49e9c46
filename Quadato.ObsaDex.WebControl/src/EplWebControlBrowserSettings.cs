/*
 * CefSharp browser settings built through the base constructor with false passed.
 */
namespace Quadato.ObsaDex.WebControl
{
    public class EplWebControlBrowserSettings : CefSharp.BrowserSettings
    {
        public EplWebControlBrowserSettings() : base(false)
        {
        }
    }
}
