using CefSharp;
using CefSharp.Wpf;
using Quadato.DorvaLix.Base;
using Quadato.ObsaDex.WebControlRes;
using System;
using System.Windows.Controls;

namespace Quadato.ObsaDex.WebControl
{
    /// <summary>
    /// Implements your own Web Control context menu for Quadato WebControl
    /// </summary>
    public class WebControlContextMenuManager : WebControlContextMenuHandler
    {
        private bool _isSeperator;

        #region Constructor

        public WebControlContextMenuManager()
        {

        }

        public WebControlContextMenuManager(MenuItem menuItem, bool isSeperator)
        {
            _menuItem = menuItem;
            _isSeperator = isSeperator;
        }
        #endregion

        #region Create Web Control Context Menu
        /// <summary>
        /// Creates the context menu of the web brower instance
        /// </summary>
        protected override ContextMenu CreateMenu(ChromiumWebBrowser chromiumWebBrowser)
        {
            var contextMenu = base.CreateMenu(chromiumWebBrowser);

            if (_isSeperator)
            {
                contextMenu.Items.Add(new Separator());
            }

            if (_menuItem.Header != null)
                contextMenu.Items.Add(new MenuItem() { Header = _menuItem.Header, Command = _menuItem.Command });
            return contextMenu;
        }
        #endregion

        #region Copy Attributes
        /// <summary>
        /// Sets the browser control for the context menu
        /// </summary>
        public IWebBrowser EplWebCtrBrowserControl { get; set; }

        /// <summary>
        ///  Sets the browser for the context menu
        /// </summary>
        public IBrowser EplWebCtrBrowser { get; set; }

        /// <summary>
        /// Sets the frame for the context menu
        /// </summary>
        public IFrame EplWebCtrFrame { get; set; }

        /// <summary>
        /// Sets the Parameters for the context menu
        /// </summary>
        public IContextMenuParams EplWebCtrCtxMenuParameters { get; set; }

        /// <summary>
        /// Sets the command id 
        /// </summary>
        public CefMenuCommand EplWebCtrMenuCmd { get; set; }

        /// <summary>
        /// Sets the event flags for the context menu
        /// </summary>
        public CefEventFlags EplWebCtrEventFlags { get; set; }

        /// <summary>
        ///  Sets the model for the context menu
        /// </summary>
        public IMenuModel EplWebCtrMenuModel { get; set; }

        /// <summary>
        ///  Sets the call back for the context menu
        /// </summary>
        public IRunContextMenuCallback EplWebCtrCtxMenuCallback { get; set; }
        #endregion

        #region Before context menu creation

        private MenuItem _menuItem = new MenuItem();

        /// <summary>
        /// Before creating the context menu we can able to add/remove the buttons in the context menu
        /// </summary>
        public virtual void BeforContextMenu()
        {

        }
        /// <summary>
        /// Before creating the context menu the method will locate this funcrion
        /// </summary>
        public override void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
        {
            EplWebCtrBrowserControl = browserControl;
            EplWebCtrBrowser = browser;
            EplWebCtrFrame = frame;
            EplWebCtrCtxMenuParameters = parameters;
            EplWebCtrMenuModel = model;
            BeforContextMenu();
        }
        #endregion

        #region Reacts on the selected context menu item
        /// <summary>
        /// Reacts on the selected context menu item from your own context menu, must return true to cancel the default actions
        /// </summary>
        public virtual bool ContextMenuCommand()
        {
            return false;
        }

        /// <summary>
        /// Locates when you click on your own generated context menu items
        /// </summary>
        public override bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
        {
            EplWebCtrBrowserControl = browserControl;
            EplWebCtrBrowser = browser;
            EplWebCtrFrame = frame;
            EplWebCtrCtxMenuParameters = parameters;
            EplWebCtrMenuCmd = commandId;
            EplWebCtrEventFlags = eventFlags;
            return ContextMenuCommand();
        }
        #endregion

        #region Shows the context menu invoked
        /// <summary>
        /// Shows the context menu invoked after dismiss
        /// </summary>
        public virtual void ContextMenuDismissed()
        {
            try
            {
                var c = (ChromiumWebBrowser)EplWebCtrBrowserControl;

                c.Dispatcher.Invoke(new Action(() =>
                {
                    c.ContextMenu = null;
                }));
            }
            catch (Exception ex)
            {
                WebControlHelper.FixMessage(string.Format(WebControlHelper.Resources.InternalWebControlError, GetType().Name, ex.Message), MessageLevel.eL_ERROR);
            }
        }

        /// <summary>
        /// Shows the context menu invoked
        /// </summary>
        public override void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame)
        {
            EplWebCtrBrowserControl = browserControl;
            EplWebCtrBrowser = browser;
            EplWebCtrFrame = frame;
            ContextMenuDismissed();
        }
        #endregion

        #region Default Web Control Run Context Menu
        /// <summary>
        /// Runs the own context menu, return true to cancel the default actions
        /// </summary>
        public virtual bool? RunContextMenu()
        {
            return null;
        }
        /// <summary>
        /// This function overrides the web control defult context menus
        /// </summary>
        public override bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
        {
            EplWebCtrBrowserControl = browserControl;
            EplWebCtrBrowser = browser;
            EplWebCtrFrame = frame;
            EplWebCtrCtxMenuParameters = parameters;
            EplWebCtrMenuModel = model;
            EplWebCtrCtxMenuCallback = callback;

            var result = RunContextMenu();
            if (result == null)
            {
                return base.RunContextMenu(browserControl, browser, frame, parameters, model, callback);
            }
            return result.Value;
        }
        #endregion
    }
}
