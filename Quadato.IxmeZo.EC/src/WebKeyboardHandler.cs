/*
 * Keyboard handler for the web control whose OnKeyEvent override does nothing and doesn't call the
 * base, so key events passed to it go unprocessed.
 */
using System.Windows.Input;
using Quadato.ObsaDex.WebView2WebControl;
using Quadato.ObsaDex.WebView2WebControl.Handlers;

namespace Quadato.IxmeZo.EC
{
    internal class WebKeyboardHandler : WebControlKeyboardHandler
    {
        private readonly EplWebView2WebControl _eolWebView2;

        internal WebKeyboardHandler(EplWebView2WebControl webView2) : base(webView2)
        {
            _eolWebView2 = webView2;
        }

        public override void OnKeyEvent(object sender, KeyEventArgs e)
        {
        }
    }
}
