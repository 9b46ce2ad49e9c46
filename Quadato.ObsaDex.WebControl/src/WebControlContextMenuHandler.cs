/*
 * Replaces CefSharp's native right-click menu with a WPF ContextMenu that is built on the browser
 * control's dispatcher. When CEF asks to run a menu, RunContextMenu records the link under the
 * pointer and the hosting EplWebControl. It then builds the menu either from the control's own
 * commands or, for a popup whose main frame is named "openInP8", from commands bound directly to
 * that popup's IBrowser, and cancels CEF's callback. OnBeforeContextMenu can empty the model
 * first, which makes RunContextMenu show nothing, and OnContextMenuDismissed detaches the menu
 * again. RelayCommand wraps delegates so that Find and Copy Link Address can be bound like the
 * control's built-in commands.
 */
using CefSharp;
using CefSharp.Wpf;
using Quadato.DorvaLix.Base;
using Quadato.ObsaDex.WebControlRes;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;

namespace Quadato.ObsaDex.WebControl
{

    /// <summary>
    /// Implements a command that delegates execution to the given methods
    /// </summary>
    internal class RelayCommand : ICommand
    {
        #region Fields

        /// <summary>
        /// Action run by Execute; the constructor rejects null, so Execute never has to test it.
        /// </summary>
        private readonly Action<object> m_methodToExecute;
        /// <summary>
        /// Optional predicate; null means the command is always enabled.
        /// </summary>
        private readonly Predicate<object> m_methodCanExecute;
        #endregion

        #region Constructors

        /// <summary>
        /// Overload for commands that are always executable, such as Reload or Print in the popup
        /// menu.
        /// </summary>
        public RelayCommand(Action<object> methodToExecute)
            : this(methodToExecute, null)
        { }

        public RelayCommand(Action<object> methodToExecute, Predicate<object> methodCanExecute)
        {
            // Rejecting a null action here keeps Execute free of null checks, while the predicate
            // may still be null.
            if (methodToExecute == null)
                throw new ArgumentNullException("methodToExecute");

            m_methodToExecute = methodToExecute;
            m_methodCanExecute = methodCanExecute;
        }
        #endregion

        #region ICommand Members

        /// <summary>
        /// Forwards subscriptions to WPF's CommandManager.RequerySuggested, so bound MenuItems
        /// re-evaluate CanExecute whenever WPF suggests a requery (focus or input changes) instead
        /// of this class raising the event itself.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        public bool CanExecute(object parameter)
        {
            // No predicate means enabled; otherwise the predicate decides, e.g. CanCopyLinkAddress
            // returns false for an empty link, so the Copy Link Address item is greyed out.
            return m_methodCanExecute == null ? true : m_methodCanExecute(parameter);
        }

        public void Execute(object parameter)
        {
            m_methodToExecute(parameter);
        }
        #endregion
    }

    /// <summary>
    /// Implements default Web Control context menu for Quadato WebControl 
    /// </summary>
    public class WebControlContextMenuHandler : IContextMenuHandler
    {
        /// <summary>
        ///  Gets and sets the Web Control class instance
        /// </summary>
        EplWebControl m_Browser = null;

        /// <summary>
        /// Creates the constructor
        /// </summary>
        public WebControlContextMenuHandler()
        {
            // Both commands are created once per handler and reused by every menu built later;
            // they read m_Browser when they execute, not when the menu is built.
            m_CopyLinkAddressCommand = new RelayCommand(CopyLinkAddress, CanCopyLinkAddress);
            m_FindCommand = new RelayCommand(Find, CanFind);
        }

        /// <summary>
        /// Sets/Gets the command to copy link address to the clipboard
        /// </summary>
        private ICommand m_CopyLinkAddressCommand { get; set; }

        /// <summary>
        /// Sets/Gets the command to Find in the web browser
        /// </summary>
        private ICommand m_FindCommand { get; set; }

        /// <summary>
        /// link address
        /// </summary>
        private string m_strCopyLinkAddress = string.Empty;

        /// <summary>
        /// This function filters context menu commands
        /// </summary>
        public virtual void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model) //CefSharp
        {
            try
            {
                for (int i = 0; i < model.Count; i++)
                {
                    // If any entry in CEF's model has command id 234, the whole model is cleared;
                    // Count then drops to 0, which ends the loop and makes RunContextMenu return
                    // early without showing a menu.
                    if ((int)model.GetCommandIdAt(i) == 234)
                    {
                        model.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                WebControlHelper.FixMessage(string.Format(WebControlHelper.Resources.InternalWebControlError, GetType().Name, ex.Message), MessageLevel.eL_ERROR);
            }
        }

        /// <summary>
        /// This function creates context menu on invoke 
        /// </summary>
        public virtual bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
        {
            // Returning false leaves command handling to CEF; the WPF menu items execute their own
            // commands, so nothing is done in this callback.
            return false;
        }

        /// <summary>
        /// This function raises when context menu is dismissed 
        /// </summary>
        public virtual void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame) //CefSharp
        {
            try
            {
                // The cast assumes the handler is attached to a WPF ChromiumWebBrowser; with any
                // other control it throws and the error is only logged.
                var c = (ChromiumWebBrowser)browserControl;

                // The callback arrives on a CEF thread, so the WPF property is changed through the
                // control's Dispatcher.
                c.Dispatcher.Invoke(new Action(() =>
                {
                    // Detaching the menu here means each RunContextMenu call starts from a freshly
                    // built menu rather than one tied to an earlier link.
                    c.ContextMenu = null;
                }));
            }
            catch (Exception ex)
            {
                WebControlHelper.FixMessage(string.Format(WebControlHelper.Resources.InternalWebControlError, GetType().Name, ex.Message), MessageLevel.eL_ERROR);
            }
        }

        /// <summary>
        /// This function creates the default context menu 
        /// </summary>
        public virtual bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback) //CefSharp
        {
            try
            {
                // An empty model, for instance one cleared in OnBeforeContextMenu, suppresses the
                // menu; returning true still marks the request as handled, so CEF shows nothing
                // either.
                if (model.Count == 0)
                    return true;

                var chromiumWebBrowser = (ChromiumWebBrowser)browserControl;

                var menuItems = GetMenuItems(model);

                // Captured now because the menu items bind this value as their CommandParameter;
                // it is empty when the click was not on a link, which disables Copy Link Address.
                m_strCopyLinkAddress = parameters.UnfilteredLinkUrl;

                // Null when the control is not an EplWebControl; CanFind then returns false and
                // the Find item is left out.
                m_Browser = browserControl as EplWebControl;

                // For a popup whose main frame is named openInP8 the IBrowser overload is used, so
                // Back, Zoom, Print and the rest act on the popup browser passed in here instead
                // of going through the WPF control's own commands.
                if (browser.IsPopup && string.Equals(browser.MainFrame.Name, "openInP8", StringComparison.OrdinalIgnoreCase))
                {
                    // Queued on CEF's UI thread and then marshalled to the WPF dispatcher to build
                    // and attach the menu; RunContextMenu continues without waiting for it.
                    Cef.UIThreadTaskFactory.StartNew(delegate
                    {
                        chromiumWebBrowser.Dispatcher.Invoke(new Action(() =>
                        {
                            var contextMenu = CreateMenu(browser);
                            chromiumWebBrowser.ContextMenu = contextMenu;
                        }));
                    });
                }
                else
                {
                    // Invoke blocks this CEF callback until the WPF menu has been built and
                    // attached on the dispatcher thread.
                    chromiumWebBrowser.Dispatcher.Invoke(new Action(() =>
                    {
                        var contextMenu = CreateMenu(chromiumWebBrowser);
                        chromiumWebBrowser.ContextMenu = contextMenu;
                    }));
                }
                // Cancelling the callback tells CEF its own menu will not run, because the WPF
                // menu is shown instead.
                callback.Cancel();
            }
            catch (Exception ex)
            {
                WebControlHelper.FixMessage(string.Format(WebControlHelper.Resources.InternalWebControlError, GetType().Name, ex.Message), MessageLevel.eL_ERROR);
            }
            // Returns true even after an exception, so this handler never lets CEF fall back to
            // its native menu.
            return true;
        }

        /// <summary>
        /// This function creats context menu in the web browser instance
        /// </summary>
        protected virtual ContextMenu CreateMenu(ChromiumWebBrowser chromiumWebBrowser) //CefSharp
        {
            // IsOpen is set up front, so assigning the menu to the control makes it appear at
            // once.
            var contextMenu = new ContextMenu() { IsOpen = true };
            var res = WebControlHelper.Resources;
            // These items bind to the ChromiumWebBrowser's built-in commands, whose CanExecute
            // decides enablement, e.g. Back is disabled when there is no history.
            contextMenu.Items.Add(new MenuItem() { Header = res.Backward, Command = chromiumWebBrowser.BackCommand, InputGestureText = "Alt+Left" });
            contextMenu.Items.Add(new MenuItem() { Header = res.Forward, Command = chromiumWebBrowser.ForwardCommand, InputGestureText = "Alt+Right" });
            contextMenu.Items.Add(new MenuItem() { Header = res.Reload, Command = chromiumWebBrowser.ReloadCommand, InputGestureText = "Ctrl+R" });

            //Seperator
            contextMenu.Items.Add(new Separator());

            contextMenu.Items.Add(new MenuItem() { Header = res.Cut, Command = chromiumWebBrowser.CutCommand, InputGestureText = "Ctrl+X" });
            contextMenu.Items.Add(new MenuItem() { Header = res.Copy, Command = chromiumWebBrowser.CopyCommand, InputGestureText = "Ctrl+C" });
            contextMenu.Items.Add(new MenuItem() { Header = res.Paste, Command = chromiumWebBrowser.PasteCommand, InputGestureText = "Ctrl+V" });

            //Seperator
            contextMenu.Items.Add(new Separator());

            contextMenu.Items.Add(new MenuItem() { Header = res.ZoomIn, Command = chromiumWebBrowser.ZoomInCommand, InputGestureText = "Ctrl +" });
            contextMenu.Items.Add(new MenuItem() { Header = res.ZoomReset, Command = chromiumWebBrowser.ZoomResetCommand, InputGestureText = "Ctrl+0" });
            contextMenu.Items.Add(new MenuItem() { Header = res.ZoomOut, Command = chromiumWebBrowser.ZoomOutCommand, InputGestureText = "Ctrl -" });

            //Seperator
            contextMenu.Items.Add(new Separator());

            // Find appears only when the handler holds an EplWebControl with a FindBar; that
            // control is passed as the parameter, though Find itself reads m_Browser.
            if (CanFind(m_Browser))
            {
                contextMenu.Items.Add(new MenuItem() { Header = res.Find, Command = m_FindCommand, CommandParameter = m_Browser, InputGestureText = "F3" });
            }
            contextMenu.Items.Add(new MenuItem() { Header = res.Print, Command = chromiumWebBrowser.PrintCommand, InputGestureText = "" });
            // The link string is fixed into CommandParameter when the menu is built, so copying
            // uses the link that was under the pointer when the menu opened.
            contextMenu.Items.Add(new MenuItem() { Header = res.CopyLinkAddress, Command = m_CopyLinkAddressCommand, CommandParameter = m_strCopyLinkAddress, InputGestureText = "" });

            return contextMenu;
        }

        /// <summary>
        /// This function creats context menu to export into a popup web browser instance
        /// </summary>
        protected virtual ContextMenu CreateMenu(IBrowser browser) //CefSharp
        {
            var contextMenu = new ContextMenu() { IsOpen = true };
            var res = WebControlHelper.Resources;
            // Each popup command captures the IBrowser directly; the IsDisposed checks in the
            // predicates keep Back and Forward disabled once the popup browser has been closed.
            contextMenu.Items.Add(new MenuItem()
            {
                Header = res.Backward,
                Command = new RelayCommand(o => browser.GoBack(), o => !browser.IsDisposed && browser.CanGoBack),
                InputGestureText = "Alt+Left"
            });

            contextMenu.Items.Add(new MenuItem()
            {
                Header = res.Forward,
                Command = new RelayCommand(o => browser.GoForward(), o => !browser.IsDisposed && browser.CanGoForward),
                InputGestureText = "Alt+Right"
            });

            contextMenu.Items.Add(new MenuItem()
            {
                Header = res.Reload,
                Command = new RelayCommand(o => browser.Reload()),
                InputGestureText = "Ctrl+R"
            });

            //Separator
            contextMenu.Items.Add(new Separator());

            // Clipboard actions go to whichever frame has focus in the popup, not necessarily its
            // main frame.
            contextMenu.Items.Add(new MenuItem()
            {
                Header = res.Cut,
                Command = new RelayCommand(o => browser.FocusedFrame.Cut()),
                InputGestureText = "Ctrl+X"
            });

            contextMenu.Items.Add(new MenuItem()
            {
                Header = res.Copy,
                Command = new RelayCommand(o => browser.FocusedFrame.Copy()),
                InputGestureText = "Ctrl+C"
            });

            contextMenu.Items.Add(new MenuItem()
            {
                Header = res.Paste,
                Command = new RelayCommand(o => browser.FocusedFrame.Paste()),
                InputGestureText = "Ctrl+V"
            });

            //Separator
            contextMenu.Items.Add(new Separator());

            contextMenu.Items.Add(new MenuItem()
            {
                Header = res.ZoomIn,
                Command = new RelayCommand(o =>
                {
                    // The zoom level is read and written on CEF's UI thread through the task
                    // factory; each step adds 0.1 to the current level, e.g. 0.3 becomes 0.4.
                    Cef.UIThreadTaskFactory.StartNew(delegate
                    {
                        browser.SetZoomLevel(browser.GetHost().GetZoomLevel() + .1);
                    });
                }),
                InputGestureText = "Ctrl +"
            });

            contextMenu.Items.Add(new MenuItem()
            {
                Header = res.ZoomReset,
                Command = new RelayCommand(o =>
                {
                    Cef.UIThreadTaskFactory.StartNew(delegate
                    {
                        // Zero is CEF's default zoom level, so this restores normal size.
                        browser.SetZoomLevel(0);
                    });
                }),
                InputGestureText = "Ctrl+0"
            });

            contextMenu.Items.Add(new MenuItem()
            {
                Header = res.ZoomOut,
                Command = new RelayCommand(o =>
                {
                    Cef.UIThreadTaskFactory.StartNew(delegate
                    {
                        // Mirror of Zoom In: subtracts 0.1, e.g. 0.3 becomes 0.2, and can go below
                        // zero to shrink the page.
                        browser.SetZoomLevel(browser.GetHost().GetZoomLevel() - .1);
                    });
                }),
                InputGestureText = "Ctrl -"
            });

            //Separator
            contextMenu.Items.Add(new Separator());
            if (CanFind(m_Browser))
            {
                contextMenu.Items.Add(new MenuItem()
                {
                    Header = res.Find,
                    Command = m_FindCommand,
                    CommandParameter = m_Browser,
                    InputGestureText = "F3"
                });
            }
            // Print goes through the popup's host rather than the control's PrintCommand.
            contextMenu.Items.Add(new MenuItem()
            {
                Header = res.Print,
                Command = new RelayCommand(o => browser.GetHost().Print()),
                InputGestureText = ""
            });

            contextMenu.Items.Add(new MenuItem()
            {
                Header = res.CopyLinkAddress,
                Command = m_CopyLinkAddressCommand,
                CommandParameter = m_strCopyLinkAddress,
                InputGestureText = ""
            });

            return contextMenu;
        }

        /// <summary>
        /// This function checkes the each context menu commands
        /// </summary>
        protected virtual IEnumerable<Tuple<string, CefMenuCommand>> GetMenuItems(IMenuModel model)
        {
            // Builds label and command-id pairs in model order; the list is a snapshot that later
            // changes to the model do not affect.
            var items = new List<Tuple<string, CefMenuCommand>>();

            for (var i = 0; i < model.Count; i++)
            {
                var label = model.GetLabelAt(i);
                var commandId = model.GetCommandIdAt(i);
                items.Add(new Tuple<string, CefMenuCommand>(label, commandId));
            }

            return items;
        }

        #region Link address command context menu actions

        /// <summary>
        /// This function calls to copy link address to the
        ///  clipboard from the context menu
        /// </summary>
        private void CopyLinkAddress(object parameter)
        {
            // Only a non-blank string is copied; anything else is ignored silently, matching
            // CanCopyLinkAddress.
            if (parameter is string && !string.IsNullOrWhiteSpace(parameter.ToString()))
            {
                System.Windows.Clipboard.SetText(parameter.ToString());
            }
        }

        /// <summary>
        /// This function checks whether the parameter contains any string
        /// </summary>
        private bool CanCopyLinkAddress(object parameter)
        {
            if (parameter is string && !string.IsNullOrWhiteSpace(parameter.ToString()))
            {
                return true;
            }
            return false;
        }
        #endregion

        #region Find command context menu actions

        /// <summary>
        /// This function shows the find context menu for the controle
        ///  FindBar visibility
        /// </summary>
        private void Find(object parameter)
        {
            // Uses the field set by the latest RunContextMenu call, not the command parameter.
            if (m_Browser != null)
            {
                m_Browser.ShowFindControl();
            }
        }

        /// <summary>
        /// This function determines whether condition success or not
        /// </summary>
        private bool CanFind(object parameter)
        {
            // Find is offered only when both the hosting EplWebControl and its FindBar exist.
            if (m_Browser == null || m_Browser.FindBar == null)
            {
                return false;
            }
            return true;
        }
        #endregion

    }
}
