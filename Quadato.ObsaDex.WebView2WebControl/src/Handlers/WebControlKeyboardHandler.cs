/*
 * Maps keyboard shortcuts of an EplWebView2WebControl to its CoreWebView2: history navigation,
 * zoom, reload and DevTools. The handler hooks both KeyDown and KeyUp, but it only acts on key
 * presses once CoreWebView2 exists; any other key stays unhandled so normal handling goes on.
 */
using System.Windows.Input;

namespace Quadato.ObsaDex.WebView2WebControl.Handlers
{
    public enum KeyType
    {
        KeyDown,
        KeyUp
    }

    /// <summary>
    /// Handles the shortcuts of a web control. It hooks the control's key down and key up events itself.
    /// Ctrl/Alt+Left/Right back/forward, Ctrl+0 / Ctrl+- / Ctrl+Add zoom, Ctrl+R and F5 reload, Ctrl+J DevTools.
    /// </summary>
    public class WebControlKeyboardHandler
    {
        private readonly EplWebView2WebControl m_WebControl;

        public WebControlKeyboardHandler(EplWebView2WebControl webView2)
        {
            m_WebControl = webView2;
            // Key-up events also arrive here and return at the IsDown check.
            webView2.KeyDown += (sender, e) => OnKeyEvent(sender, e);
            webView2.KeyUp += (sender, e) => OnKeyEvent(sender, e);
        }

        /// <summary>
        /// Virtual, so a derived handler can change or extend the mapping.
        /// </summary>
        public virtual void OnKeyEvent(object sender, KeyEventArgs e)
        {
            var coreWebView2 = m_WebControl.CoreWebView2;
            // Before CoreWebView2 has been created, every key passes through unhandled.
            if (!e.IsDown || coreWebView2 == null)
                return;

            // While Alt is held WPF reports Key.System and puts the real key in SystemKey; this is
            // how Alt+Left is seen as Left.
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            var modifiers = e.KeyboardDevice.Modifiers;
            // Exact comparison, so Ctrl+Shift+R or Ctrl+Alt+Left match nothing.
            bool bCtrl = modifiers == ModifierKeys.Control;
            // Set in advance and reset to false in the last branch when no shortcut matched.
            e.Handled = true;
            // Zoom steps by 0.1 per press, for example 1.0 to 0.9 with Ctrl+-; Ctrl+0 resets it to
            // 1.0. Only the numpad Add key zooms in, and F5 only reloads with no modifier held.
            if ((bCtrl || modifiers == ModifierKeys.Alt) && key == Key.Left)
                coreWebView2.GoBack();
            else if ((bCtrl || modifiers == ModifierKeys.Alt) && key == Key.Right)
                coreWebView2.GoForward();
            else if (bCtrl && (key == Key.D0 || key == Key.NumPad0))
                m_WebControl.ZoomFactor = 1.0;
            else if (bCtrl && (key == Key.Subtract || key == Key.OemMinus))
                m_WebControl.ZoomFactor -= 0.1;
            else if (bCtrl && key == Key.Add)
                m_WebControl.ZoomFactor += 0.1;
            else if ((bCtrl && key == Key.R) || (modifiers == ModifierKeys.None && key == Key.F5))
                coreWebView2.Reload();
            else if (bCtrl && key == Key.J)
                coreWebView2.OpenDevToolsWindow();
            else
                e.Handled = false;
        }
    }
}
