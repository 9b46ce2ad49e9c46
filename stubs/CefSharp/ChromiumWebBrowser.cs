// CefSharp stand-in (not the real library): the WPF and the off-screen browser. They keep the address, the bound
// objects, the handlers and the zoom level; no page is loaded or drawn, so no load event is raised.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        private sealed class Command : ICommand
        {
            private readonly Action m_action;
            public Command(Action action) { m_action = action; }
            public event EventHandler CanExecuteChanged { add { } remove { } }
            public bool CanExecute(object parameter) { return true; }
            public void Execute(object parameter) { m_action(); }
        }

        private string m_address;

        public ChromiumWebBrowser()
        {
            ZoomInCommand = new Command(() => ZoomLevel += 0.1);
            ZoomOutCommand = new Command(() => ZoomLevel -= 0.1);
            ZoomResetCommand = new Command(() => ZoomLevel = 0);
            // In CefSharp these commands go back, forward, reload, cut, copy, paste or print on
            // the page; here each one does nothing and can always execute.
            BackCommand = ForwardCommand = ReloadCommand = CutCommand = CopyCommand = PasteCommand = PrintCommand = new Command(() => { });
        }

        public string Address
        {
            get { return m_address; }
            set { string old = m_address; m_address = value; OnAddressChanged(old, value); }
        }

        public double ZoomLevel { get; set; }
        public bool IsBrowserInitialized { get; private set; }
        public bool CanExecuteJavascriptInMainFrame { get; private set; }
        public JavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();

        public IContextMenuHandler MenuHandler { get; set; }
        public IKeyboardHandler KeyboardHandler { get; set; }
        public IRequestHandler RequestHandler { get; set; }
        public IDownloadHandler DownloadHandler { get; set; }
        public ILifeSpanHandler LifeSpanHandler { get; set; }

        public ICommand ZoomInCommand { get; }
        public ICommand ZoomOutCommand { get; }
        public ICommand ZoomResetCommand { get; }
        public ICommand BackCommand { get; }
        public ICommand ForwardCommand { get; }
        public ICommand ReloadCommand { get; }
        public ICommand CutCommand { get; }
        public ICommand CopyCommand { get; }
        public ICommand PasteCommand { get; }
        public ICommand PrintCommand { get; }

        /// <summary>
        /// Handlers added here are dropped, and IsBrowserInitialized never becomes true; in
        /// CefSharp this event is raised once the browser has been created.
        /// </summary>
        public event DependencyPropertyChangedEventHandler IsBrowserInitializedChanged { add { } remove { } }
        public event EventHandler<LoadErrorEventArgs> LoadError;
        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        public event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;

        protected virtual void OnAddressChanged(string oldValue, string newValue)
        {
        }

        public IBrowser GetBrowser()
        {
            // Always null here; in CefSharp it returns the underlying browser once one exists.
            return null;
        }

        public void ExecuteScriptAsync(string script)
        {
            WebBrowserExtensions.ExecuteScriptAsync(this, script);
        }

        public void Reload()
        {
            WebBrowserExtensions.Reload(this);
        }

        public void SetAsPopup()
        {
        }

        public void Dispose()
        {
            IsBrowserInitialized = false;
        }
    }
}

namespace CefSharp.OffScreen
{
    public class OnPaintEventArgs : EventArgs
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class ChromiumWebBrowser : IWebBrowser
    {
        /// <summary>
        /// In CefSharp this constructor also starts creating a browser for the address; here the
        /// address is only stored.
        /// </summary>
        public ChromiumWebBrowser(string address = "")
        {
            Address = address;
        }

        public string Address { get; private set; }
        public JavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();

        public event EventHandler<AddressChangedEventArgs> AddressChanged;
        public event EventHandler<TitleChangedEventArgs> TitleChanged;
        public event EventHandler<OnPaintEventArgs> Paint;
        public event EventHandler<LoadErrorEventArgs> LoadError;
        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        public event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;

        public IBrowser GetBrowser()
        {
            return null;
        }

        public void Dispose()
        {
        }
    }
}
