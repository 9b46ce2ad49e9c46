using System;
using CefSharp;
using CefSharp.OffScreen;

namespace Quadato.ObsaDex.WebControl
{
    /// <summary>
    /// Controls register and unregister web control events and fires the specific events, which are registered by the user.
    /// <see cref="IWebControlEventManager{T}"/>
    /// </summary>
    public class WebControlEventManager<T> : IWebControlEventManager<T> where T : class
    {
        #region Properties
        public static AddressChangedEventArgs EplAddressChangedEventArgs { get; set; }
        public static TitleChangedEventArgs EplTitleChangedEventArgs { get; set; }
        public static OnPaintEventArgs EplOnPaintEventArgs { get; set; }
        public static LoadingStateChangedEventArgs EplLoadingStateChangedEventArgs { get; set; }
        public static FrameLoadStartEventArgs EplFrameLoadStartEventArgs { get; set; }
        public static FrameLoadEndEventArgs EplFrameLoadEndEventArgs { get; set; }
        public static ConsoleMessageEventArgs EplConsoleMessageEventArgs { get; set; }
        public static LoadErrorEventArgs EplLoadErrorEventArgs { get; set; }
        #endregion
        #region Public Methods
        /// <summary>
        /// Registers the events.
        /// </summary>
        /// <param name="webBrowser">ChromiumWebBrowser or OffscreenChromiumWebBrowser object</param>
        /// <param name="eventName">The name of the web control event</param>
        public void Register (T webBrowser, string eventName)
        {
            if (webBrowser is EplWebControl webControl)
            {
                RegisterWebControlEvents(webControl, eventName);
            }
            else
            {
                var browser = (webBrowser as ChromiumWebBrowser);
                RegisterOffScreenEvents(browser, eventName);
            }
        }
        /// <summary>
        /// Unregistering all events at once is not supported.
        /// </summary>
        public void UnRegisterAll()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Unregisters the events.
        /// </summary>
        /// <param name="webBrowser">ChromiumWebBrowser or OffscreenChromiumWebBrowser object</param>
        /// <param name="eventName">The name of the web control event</param>
        public void UnRegister(T webBrowser, string eventName)
        {
            if (webBrowser is EplWebControl webControl)
            {
                UnRegisterWebControlEvents(webControl, eventName);
            }
            else
            {
                var browser = (webBrowser as ChromiumWebBrowser);
                UnRegisterOffScreenEvents(browser, eventName);
            }
        }
        #endregion
        #region Register Internals Methods
        /// <summary>
        /// Registers the web control events.
        /// </summary>
        private void RegisterWebControlEvents (EplWebControl webControl, string eventName)
        {
            switch (eventName)
            {
                case "LoadingStateChanged":
                    webControl.LoadingStateChanged += OnLoadingStateChanged;
                    break;
                case "FrameLoadStart":
                    webControl.FrameLoadStart += OnFrameLoadStart;
                    break;
                case "FrameLoadEnd":
                    webControl.FrameLoadEnd += OnFrameLoadEnd;
                    break;
                case "ConsoleMessage":
                    webControl.ConsoleMessage += OnConsoleMessage;
                    break;
                case "LoadError":
                    webControl.LoadError += OnLoadError;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Registers the OffscreenBrowser events.
        /// </summary>
        private void RegisterOffScreenEvents (ChromiumWebBrowser browser, string eventName)
        {
            switch (eventName)
            {
                case "AddressChanged":
                    browser.AddressChanged += OnAddressChanged;
                    break;
                case "TitleChanged":
                    browser.TitleChanged += OnTitleChanged;
                    break;
                case "Paint":
                    browser.Paint += OnPaint;
                    break;
                case "LoadingStateChanged":
                    browser.LoadingStateChanged += OnLoadingStateChanged;
                    break;
                case "FrameLoadStart":
                    browser.FrameLoadStart += OnFrameLoadStart;
                    break;
                case "FrameLoadEnd":
                    browser.FrameLoadEnd += OnFrameLoadEnd;
                    break;
                case "ConsoleMessage":
                    browser.ConsoleMessage += OnConsoleMessage;
                    break;
                case "LoadError":
                    browser.LoadError += OnLoadError;
                    break;
            }
        }
        #endregion
        #region Events' delegates
        /// <summary>
        /// Fires after an error occured.
        /// </summary>
        public virtual void OnLoadError (object sender)
        {
        }

        /// <summary>
        /// Fires when a JavaScript message should be logged.
        /// </summary>
        public virtual void OnConsoleMessage (object sender)
        {
        }

        /// <summary>
        /// Fires after the main frame is withdrawn.
        /// </summary>
        public virtual void OnFrameLoadEnd (object sender)
        {
        }

        /// <summary>
        /// Fires before the main frame is downloaded.
        /// </summary>
        public virtual void OnFrameLoadStart (object sender)
        {
        }

        /// <summary>
        /// Fires when the loading state changes (Status-Bar).
        /// </summary>
        public virtual void OnLoadingStateChanged (object sender)
        {
        }

        /// <summary>
        /// Fires when the tab is updated after every change.
        /// </summary>
        public virtual void OnPaint (object sender)
        {
        }

        /// <summary>
        /// Fires when the title changes.
        /// </summary>
        public virtual void OnTitleChanged (object sender)
        {
        }

        /// <summary>
        /// Fires when the address changes.
        /// </summary>
        public virtual void OnAddressChanged (object sender)
        {
        }
        #endregion
        #region Internal Class Methods
        private void OnLoadError (object sender, LoadErrorEventArgs e)
        {
            EplLoadErrorEventArgs = e;
            OnLoadError(sender);
        }

        private void OnConsoleMessage (object sender, ConsoleMessageEventArgs e)
        {
            EplConsoleMessageEventArgs = e;
            OnConsoleMessage(sender);
        }

        private void OnFrameLoadEnd (object sender, FrameLoadEndEventArgs e)
        {
            EplFrameLoadEndEventArgs = e;
            OnFrameLoadEnd(sender);
        }

        private void OnFrameLoadStart (object sender, FrameLoadStartEventArgs e)
        {
            EplFrameLoadStartEventArgs = e;
            OnFrameLoadStart(sender);
        }


        private void OnLoadingStateChanged (object sender, LoadingStateChangedEventArgs e)
        {
            EplLoadingStateChangedEventArgs = e;
            OnLoadingStateChanged(sender);
        }

        private void OnPaint (object sender, OnPaintEventArgs e)
        {
            EplOnPaintEventArgs = e;
            OnPaint(sender);
        }

        private void OnTitleChanged (object sender, TitleChangedEventArgs e)
        {
            EplTitleChangedEventArgs = e;
            OnTitleChanged(sender);
        }

        private void OnAddressChanged (object sender, AddressChangedEventArgs e)
        {
            EplAddressChangedEventArgs = e;
            OnAddressChanged(sender);
        }

        /// <summary>
        /// Unregisters the web control events.
        /// </summary>
        private void UnRegisterWebControlEvents (EplWebControl webControl, string eventName)
        {
            switch (eventName)
            {
                case "LoadingStateChanged":
                    webControl.LoadingStateChanged -= OnLoadingStateChanged;
                    break;
                case "FrameLoadStart":
                    webControl.FrameLoadStart -= OnFrameLoadStart;
                    break;
                case "FrameLoadEnd":
                    webControl.FrameLoadEnd -= OnFrameLoadEnd;
                    break;
                case "ConsoleMessage":
                    webControl.ConsoleMessage -= OnConsoleMessage;
                    break;
                case "LoadError":
                    webControl.LoadError -= OnLoadError;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Unregisters the OffscreenBrowser events.
        /// </summary>
        private void UnRegisterOffScreenEvents (ChromiumWebBrowser browser, string eventName)
        {
            switch (eventName)
            {
                case "AddressChanged":
                    browser.AddressChanged -= OnAddressChanged;
                    break;
                case "TitleChanged":
                    browser.TitleChanged -= OnTitleChanged;
                    break;
                case "Paint":
                    browser.Paint -= OnPaint;
                    break;
                case "LoadingStateChanged":
                    browser.LoadingStateChanged -= OnLoadingStateChanged;
                    break;
                case "FrameLoadStart":
                    browser.FrameLoadStart -= OnFrameLoadStart;
                    break;
                case "FrameLoadEnd":
                    browser.FrameLoadEnd -= OnFrameLoadEnd;
                    break;
                case "ConsoleMessage":
                    browser.ConsoleMessage -= OnConsoleMessage;
                    break;
                case "LoadError":
                    browser.LoadError -= OnLoadError;
                    break;
            }
        }
        #endregion
    }

    /// <summary>
    /// Controls register and unregister web control events.
    /// This is an implementaion of WebControlEventManager for EplWebControl.
    /// <see cref="WebControlEventManager"/>
    /// </summary>
    public class EplWebControlEvents : WebControlEventManager<EplWebControl>
    {
        public static IWebControlEventManager<EplWebControl> WebControlEventManager = new WebControlEventManager<EplWebControl>();
    }

    /// <summary>
    /// Controls register and unregister the OffscreenBrowser events.
    /// This is an implementaion of WebControlEventManager for ChromiumWebBrowser.
    /// <see cref="IWebControlEventManager{T}"/>
    /// </summary>
    public class EplOffScreenEvents : WebControlEventManager<ChromiumWebBrowser>
    {
        public static IWebControlEventManager<ChromiumWebBrowser> OffScreenEventManager = new WebControlEventManager<ChromiumWebBrowser>();
    }
}
