using CefSharp;
using CefSharp.Wpf;
using System;
using System.Windows.Forms;
using Quadato.DorvaLix.Base;

namespace Quadato.ObsaDex.WebControl
{
    /// <summary>
    /// See http://cefsharp.github.io/api/37.0.0/html/T_CefSharp_IKeyboardHandler.htm
    /// this class handles key events and virtual keys
    /// code from https://github.com/cefsharp/CefSharp/wiki/General-Usage
    /// </summary>
    public class WebControlKeyboardHandler : IKeyboardHandler
    {
        /// <summary>
        /// Checks if this control is used as a dialogbar
        /// </summary>
        private bool m_bDialogBar;

        /// <summary>
        /// keeps track of the last by this class handled key in order not to double-handle
        /// a key. This is needed because the method OnKeyEvent gets called in any case upon
        /// a key, but there can't be promised they are CEF-virtual keys
        /// </summary>
        private Keys m_LastHandledKey;

        public WebControlKeyboardHandler(bool bDialogBar = false)
        {
            m_bDialogBar = bDialogBar;
        }

        /// <summary>
        /// Called for keyboard events before they're sent to the renderer process. See cef documentation for
        /// CEF_KEYEVENT_RAWKEYDOWN on windows, CEF_KEYEVENT_KEYDOWN and CEF_KEYEVENT_CHAR for more info.
        /// CEF will first call the CefKeyboardHandler::OnPreKeyEvent method, and then pass the event to the
        /// renderer process. Next it passes it to the CefKeyboardHandler::OnKeyEvent method before passing it
        /// to the application's menu (and accelerators).
        /// </summary>
        /// <param name="browserControl">The ChromiumWebBrowser control</param>
        /// <param name="browser">The browser associated with the callback</param>
        /// <param name="type">The type of key event also known as wParam</param>
        /// <param name="windowsKeyCode">The Windows specific key code</param>
        /// <param name="nativeKeyCode">The native key code</param>
        /// <param name="modifiers">The modifiers</param>
        /// <param name="isSystemKey">If the current key event represents a system key</param>
        /// <returns>True if the keyboard shortcut was handled, false otherwise</returns>
        public virtual bool OnKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode,
            int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey)
        {
            switch (type)
            {
                case KeyType.RawKeyDown:
                case KeyType.KeyUp:
                    bool bIsKeyHandled = false;

                    try
                    {
                        Keys oKey = Keys.None;
                        switch (type)
                        {
                            case KeyType.RawKeyDown:
                                // see http://www.pinvoke.net/default.aspx/Enums.VirtualKeys
                                oKey = (Keys)windowsKeyCode;
                                bIsKeyHandled = HandleKeyEvent(browserControl, browser, modifiers, oKey);

                                // shortcut ctrl+r is handled in OnPreKeyEvent on key down,
                                // so remember the last handled key just in the KeyDown event,
                                // otherwise a reload is performed multiple times
                                if (bIsKeyHandled)
                                {
                                    m_LastHandledKey = oKey;
                                }
                                break;
                            case KeyType.KeyUp:
                                // see http://www.pinvoke.net/default.aspx/Enums.VirtualKeys
                                oKey = (Keys)windowsKeyCode;

                                // relying on PreKeyEvent is not reliable for not virtual keys, so here we are handling 
                                // not virtual keys, which are available as chars on the keyboard (as told by cef-documentation),
                                // when the key has been not handled yet.
                                if (m_LastHandledKey == Keys.None)
                                {
                                    bIsKeyHandled = HandleKeyEvent(browserControl, browser, modifiers, oKey);
                                }
                                // this fixes the problem that a reload would not be performed again after
                                // a first reload (same applies for other manual handled shortcuts), because
                                // only here in key up we know that the short-cut manual handling is done (not before)
                                m_LastHandledKey = Keys.None;
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        WebControlHelper.FixMessage(string.Format(WebControlHelper.Resources.InternalWebControlError, this.GetType().Name, ex.Message), MessageLevel.mlError);
                    }
                    return bIsKeyHandled;
            }

            return false;
        }

        /// <summary>
        /// Called before a keyboard event is sent to the renderer process. See cef documentation for
        /// CEF_KEYEVENT_RAWKEYDOWN on windows, CEF_KEYEVENT_KEYDOWN and CEF_KEYEVENT_CHAR for more info.
        /// CEF will first call the CefKeyboardHandler::OnPreKeyEvent method, and then pass the event to the
        /// renderer process. Next it passes it to the CefKeyboardHandler::OnKeyEvent method before passing it
        /// to the application's menu (and accelerators).
        /// </summary>
        /// <param name="browserControl">The ChromiumWebBrowser control</param>
        /// <param name="browser">The browser associated with the callback.</param>
        /// <param name="type">The type of key event</param>
        /// <param name="windowsKeyCode">The Windows key code for the event also known as wParam</param>
        /// <param name="nativeKeyCode">The native key code</param>
        /// <param name="modifiers">The modifiers</param>
        /// <param name="isSystemKey">If the current key event represents a system key</param>
        /// <param name="isKeyboardShortcut">True if the key event was a keyboard shortcut, false otherwise</param>
        /// <returns>True if the keyboard shortcut was handled by the callback, false otherwise</returns>
        public virtual bool OnPreKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type,
            int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut)
        {
            return false;
        }


        /// <summary>
        /// Handles key even in order to realize shortcuts
        /// </summary>
        /// <param name="browserControl">The webcontrol this class is attached to</param>
        /// <param name="browser">The browser of this webcontrol</param>
        /// <param name="modifiers">The modifiers hold by the event</param>
        /// <param name="oPressedKey">The windows virtual key code</param>
        /// <returns>True if the key was handled as a shortcut, false otherwise</returns>
        private bool HandleKeyEvent(IWebBrowser browserControl, IBrowser browser, CefEventFlags modifiers, Keys oPressedKey)
        {
            switch (modifiers)
            {
                case CefEventFlags.ControlDown:
                case CefEventFlags.AltDown:
                    switch (oPressedKey)
                    {
                        case Keys.Left:
                            browser.GoBack();
                            return true;
                        case Keys.Right:
                            browser.GoForward();
                            return true;
                    };
                    break;
            }

            // here modifier and type must be checked. the correct values are, confirmed by a debugger
            // and doulbe checked by output at cefsharp when toggling with numbers between the shortcuts:
            // ctrl 256 keydown
            // ctrl 516 keydown
            // keyup has both as value 512
            if ((modifiers == CefEventFlags.ControlDown || modifiers == (CefEventFlags.ControlDown | CefEventFlags.IsKeyPad)))
            {
                switch (oPressedKey)
                {
                    case Keys.D0:
                    case Keys.NumPad0:
                    case Keys.Control:
                        if (browserControl is ChromiumWebBrowser wpfControl)
                        {
                            // reset zoom level to 0
                            wpfControl.ZoomResetCommand.Execute(null);
                        }
                        return true;
                    case Keys.Subtract:
                    case Keys.OemMinus:
                        if (browserControl is ChromiumWebBrowser wpfControl2)
                        {
                            // decreases zoom level by 0.1
                            wpfControl2.ZoomOutCommand.Execute(null);
                        }
                        return true;
                    case Keys.Add:
                        if (browserControl is ChromiumWebBrowser wpfControl3)
                        {
                            // increases zoom level by 0.1
                            wpfControl3.ZoomInCommand.Execute(null);
                        }
                        return true;
                    case Keys.R:
                        // chromium shortcut for reload
                        browser.Reload(false);
                        return true;
                    case Keys.J:
                        // chromium shortcut for the js debugger tools
                        browser.ShowDevTools();
                        return true;
                    case Keys.Z:
                        // just with dialogbars, keyboard commands should only taken for the input elements
                        if (m_bDialogBar)
                        {
                            // chromium shortcut for undo (ctrl+z)
                            browserControl.Undo();
                        }
                        return true;
                    case Keys.Return:
                        // with ctrl + return a newline will be insertet in the
                        // texts of a define users element
                        browserControl.ExecuteScriptAsync(@"
                                domElement=document.activeElement;
                                var cursorPos=domElement.selectionStart;
                                var inputText=domElement.value;
                                if(inputText.substring(cursorPos, cursorPos+1) == ' '){
                                     domElement.value = inputText.substring(0, cursorPos) + '¶\r\n' + inputText.substring(cursorPos+1, inputText.length);
                                }
                                else if(inputText.substring(cursorPos, cursorPos-1) == ' '){
                                     domElement.value = inputText.substring(0, cursorPos-1) + '¶\r\n' + inputText.substring(cursorPos, inputText.length);
                                }
                                else
                                {
                                    domElement.value = inputText.substring(0, cursorPos) + '¶\r\n' + inputText.substring(cursorPos, inputText.length);
                                }
                            ");
                        return true;
                }
            }
            else
            {
                switch (oPressedKey)
                {
                    case Keys.F3:
                        if (browserControl is EplWebControl webControl)
                        {
                            // show the find control to find text in the webview and html page
                            webControl.ShowFindControl();
                        }
                        return true;
                    case Keys.F5:
                        // chromium shortcut for reload with browsercache cleaning
                        browserControl.Reload();
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sends a key event to the browser of the web control. The Ctrl modifier is used
        /// unless the event is a Delete.
        /// </summary>
        /// <param name="webBrowser">The web control that receives the key event</param>
        /// <param name="windowsKeyCode">The Windows key code to send</param>
        /// <param name="eventName">The name of the key event</param>
        /// <returns>Always true</returns>
        public static bool OnSendKeyEvent(EplWebControl webBrowser, int windowsKeyCode, string eventName)
        {
            CefEventFlags mod = CefEventFlags.ControlDown;
            if (eventName == "Delete")
                mod = CefEventFlags.None;

            webBrowser.GetBrowser().GetHost().SendKeyEvent(new KeyEvent()
            {
                WindowsKeyCode = windowsKeyCode,
                Modifiers = mod,
            });
            return true;
        }
    }
}
