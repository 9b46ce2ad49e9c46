/*
 * Lets application code intercept keystrokes in the embedded browser. WebKeyboardManager copies
 * each CEF key event's arguments into public properties, then calls the overridable KeyEvent hook,
 * which reads those properties and either decides the result or returns null to defer to the base
 * WebControlKeyboardHandler. The static classes re-expose CefSharp key types and modifier flags
 * under this namespace so hook code can test them.
 */
using System;
using Quadato.DorvaLix.Base;
using CefSharp;

namespace Quadato.ObsaDex.WebControl
{
    public class WebKeyboardManager : WebControlKeyboardHandler
    {
        /// <summary>
        /// Static, so the flag is shared by all instances: each public construction overwrites it,
        /// and the internal parameterless constructor passes on the value from the most recent one,
        /// or false if none has run.
        /// </summary>
        private static Boolean _isDialogBar;

        public CefSharp.KeyType EplWebControlKeyType { get; set; }
        public CefSharp.IWebBrowser EplWebControlWebbrowser { get; set; }
        public CefSharp.IBrowser EplWebControlBrowser { get; set; }
        public CefSharp.CefEventFlags EplWebControlmodifiers { get; set; }
        public bool IsSystemKey { get; set; }
        public int WindowsKeyCode { get; set; }
        public int NativeKeyCode { get; set; }

        public WebKeyboardManager(Boolean bDialogBar = false) : base(bDialogBar) { _isDialogBar = bDialogBar; }

        internal WebKeyboardManager() : base(_isDialogBar) { }

        /// <summary>
        /// Hook for subclasses, called once per key event after the properties are set: true or
        /// false becomes the OnKeyEvent result, while null falls back to the base handler.
        /// </summary>
        public virtual bool? KeyEvent()
        {
            return null;
        }

        public override bool OnKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey)
        {
            // Stored before KeyEvent runs because the hook takes no arguments; the values stay
            // until the next key event overwrites them.
            EplWebControlWebbrowser = browserControl;
            EplWebControlBrowser = browser;
	        EplWebControlKeyType = type;
	        WindowsKeyCode = windowsKeyCode;
	        NativeKeyCode = nativeKeyCode;
	        EplWebControlmodifiers = modifiers;
	        IsSystemKey = isSystemKey;

            bool? bHandled = KeyEvent();

            if (bHandled == null)
            {
                return base.OnKeyEvent(browserControl, browser, type, windowsKeyCode, nativeKeyCode, modifiers, isSystemKey);
            }

            return bHandled.Value;
        }

        /// <summary>
        /// Relies on EplWebControlBrowser captured by an earlier key event; before any key event
        /// the property is null.
        /// </summary>
        public void WebControlShowDevTools()
        {
            EplWebControlBrowser.ShowDevTools();
        }
    }

    /// <summary>
    /// Returns CefSharp KeyType values for comparison with EplWebControlKeyType inside KeyEvent.
    /// </summary>
    public static class WebControllKeyType
    {
        public static KeyType KeyUp
        {
            get
            {
                return KeyType.KeyUp;
            }
        }

        public static KeyType KeyDown
        {
            get
            {
                return KeyType.KeyDown;
            }
        }

        public static KeyType Char
        {
            get
            {
                return KeyType.Char;
            }
        }

        public static KeyType RawKeyDown
        {
            get
            {
                return KeyType.RawKeyDown;
            }
        }
    }

    /// <summary>
    /// CefEventFlags is a flags enum, so modifiers are tested by masking, e.g.
    /// (EplWebControlmodifiers &amp; WebControlEventFlags.ControlDown) != 0 detects Ctrl even while
    /// Shift is also held.
    /// </summary>
    public static class WebControlEventFlags
    {
        public static CefEventFlags AltDown
        {
            get
            {
                return CefEventFlags.AltDown;
            }
        }

        public static CefEventFlags AltGrDown
        {
            get
            {
                return CefEventFlags.AltGrDown;
            }
        }

        public static CefEventFlags CapsLockOn
        {
            get
            {
                return CefEventFlags.CapsLockOn;
            }
        }

        public static CefEventFlags CommandDown
        {
            get
            {
                return CefEventFlags.CommandDown;
            }
        }

        public static CefEventFlags ControlDown
        {
            get
            {
                return CefEventFlags.ControlDown;
            }
        }

        public static CefEventFlags IsKeyPad
        {
            get
            {
                return CefEventFlags.IsKeyPad;
            }
        }

        public static CefEventFlags IsLeft
        {
            get
            {
                return CefEventFlags.IsLeft;
            }
        }

        public static CefEventFlags IsRight
        {
            get
            {
                return CefEventFlags.IsRight;
            }
        }

        public static CefEventFlags LeftMouseButton
        {
            get
            {
                return CefEventFlags.LeftMouseButton;
            }
        }

        public static CefEventFlags MiddleMouseButton
        {
            get
            {
                return CefEventFlags.MiddleMouseButton;
            }
        }

        public static CefEventFlags None
        {
            get
            {
                return CefEventFlags.None;
            }
        }

        public static CefEventFlags NumLockOn
        {
            get
            {
                return CefEventFlags.NumLockOn;
            }
        }

        public static CefEventFlags RightMouseButton
        {
            get
            {
                return CefEventFlags.RightMouseButton;
            }
        }

        public static CefEventFlags ShiftDown
        {
            get
            {
                return CefEventFlags.ShiftDown;
            }
        }
    }
}
