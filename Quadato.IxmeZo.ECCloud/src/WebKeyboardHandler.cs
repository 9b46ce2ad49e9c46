/*
 * Handles key events of an embedded browser before the base handler does. F3 is swallowed, and
 * releasing J with only Control held opens the developer tools window. All other keys go to the
 * base handler.
 */
using System.Windows.Input;
using Quadato.ObsaDex.WebView2WebControl;
using Quadato.ObsaDex.WebView2WebControl.Handlers;
using Microsoft.Web.WebView2.Wpf;
#pragma warning disable CS1591

namespace Quadato.IxmeZo.ECCloud
{
    internal class WebKeyboardHandler : WebControlKeyboardHandler
    {
        private readonly EplWebView2WebControl _eolWebView2;

        // constructor
        internal WebKeyboardHandler(EplWebView2WebControl webView2)
            : base(webView2)
        {
            _eolWebView2 = webView2;
        }

        // member functions

        public override void OnKeyEvent(object sender, KeyEventArgs e)
        {
            var key = e.Key;
            var keyType = e.IsDown ? KeyType.KeyDown : KeyType.KeyUp;
            var modifiers = e.KeyboardDevice.Modifiers;

            // F3 returns before the base handler runs, for both key down and key up.
            if (key == Key.F3)//(Catch the search window open on browser, otherwise Quadato switch to project window)
                return;

            // Modifiers must equal Control exactly, so Ctrl+Shift+J is passed on to the base
            // handler.
            if (keyType == KeyType.KeyUp && modifiers == ModifierKeys.Control && key == Key.J)
            {
                _eolWebView2.CoreWebView2.OpenDevToolsWindow();
                return;
            }

            base.OnKeyEvent(sender, e);
        }
    }
}
