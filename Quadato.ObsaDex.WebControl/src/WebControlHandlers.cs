using CefSharp;
using CefSharp.Handler;
using Quadato.DorvaLix.Base;
using Quadato.ObsaDex.Common;
using Quadato.ObsaDex.WPF.Interfaces;
using System;
using System.Diagnostics;
using System.Windows.Interop;


namespace Quadato.ObsaDex.WebControl
{
    public class WebControlRequestHandler : IRequestHandler
    {
        public WebControlRequestHandler() { }

        /// <summary>
        /// Returning false lets every navigation proceed; subclasses override and return true to
        /// cancel one.
        /// </summary>
        public virtual bool OnBeforeBrowse(IWebBrowser webbrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool IsRequestRedirected)
        {
            return false;
        }

        public  void OnDocumentAvailableInMainFrame(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
        }

        //there we can check refeed url and disable  open browser with url
        public virtual bool OnOpenUrlFromTab(IWebBrowser webbrowser, IBrowser browser, IFrame frame, string TargetUrl, WindowOpenDisposition TargetDisposition, bool ByUserGesture)
        {
            // True tells CEF to cancel the open, so links aimed at a new tab or window never open
            // one here.
            return true;
        }

        public IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            // Matches only the lower-case scheme prefixes; a URL such as MAILTO: falls through to
            // the null result, which leaves the request to CEF's default handling.
            if (request.Url.StartsWith("mailto:") || request.Url.StartsWith("tel:"))
            {
               // A new handler is created per matching request; it opens the URL externally and
               // cancels the in-browser load.
               return new CustomResourceRequestHandler();
            }
            return null;
        }

        public virtual bool OnCertificateError(IWebBrowser webbrowser, IBrowser browser, CefErrorCode ErrorCode, string RequestedUrl, ISslInfo sslinfo, IRequestCallback requestcallback)
        {
            try
            {
                // The callback is disposed without Continue being called, and the false result
                // makes CEF cancel the request, so pages with certificate errors do not load.
                if (!requestcallback.IsDisposed) requestcallback.Dispose();
            }
            catch (Exception e)
            {
                // The resource format is filled with this handler's runtime type name and the
                // exception message.
                string ErrorMessage = String.Format(WebControlHelper.Resources.InternalWebControlError, GetType().Name, e.Message);
                WebControlHelper.FixMessage(ErrorMessage, MessageLevel.Error);
            }
            return false;
        }

        public virtual void OnPluginCrashed(IWebBrowser webbrowser, IBrowser browser, string PlugInPlath)
        {
        }

        public virtual CefReturnValue OnBeforeResourceLoad(IWebBrowser webbrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback requestcallback)
        {
            // Null or empty URLs skip the check and continue; only mailto: loads are cancelled
            // here.
            if (!String.IsNullOrEmpty(request.Url) && request.Url.StartsWith("mailto:"))
            {
               return CefReturnValue.Cancel;
            }
            return CefReturnValue.Continue;
        }

        public virtual bool GetAuthCredentials(IWebBrowser webbrowser, IBrowser browser, string originUrl, bool IsProxy, string Hostname, int Port, string Realm, string Scheme, IAuthCallback authcallback)
        {
            // Stays false unless Continue has been called, so CEF cancels authentication whenever
            // no credentials were supplied.
            bool CallbackContinue = false;
            try
            {
                if (IsProxy)
                {
                    EProxyInfo ProxyInfo = EProxyService.getProxySettings();
                    // An inactive proxy configuration leaves the callback unanswered and the
                    // result false.
                    if (ProxyInfo.Active)
                    {
                        // With Domain CORP and User svc this yields CORP\svc; with a null or empty
                        // Domain the bare user name is sent.
                        string UserName = String.IsNullOrEmpty(ProxyInfo.Domain) ? ProxyInfo.User : ProxyInfo.Domain + "\\" + ProxyInfo.User;
                        authcallback.Continue(UserName, ProxyInfo.Password);
                        CallbackContinue = true;
                    }
                }
                else
                {
                    EplWebAuthData authData = new EplWebAuthData();
                    authData.HostName = Hostname;
                    authData.Port = Port;
                    authData.Realm = Realm;

                    IMainThreadDispatcher eDispatcher = Net.EMainThreadDispatcher.GetMainThreadDispatcher();
                    // The dialog is built on the main thread through the dispatcher; if no
                    // dispatcher is returned, no dialog appears and the outcome rests on
                    // authData.DialogOk as constructed.
                    eDispatcher?.Invoke(() =>
                        {
                            EplWebAuthWindow dialog = new EplWebAuthWindow(authData);
                            WindowInteropHelper helper = new WindowInteropHelper(dialog);
                            Process currentProcess = Process.GetCurrentProcess();
                            // Owning the dialog by the process's main window keeps it modal over
                            // the application window instead of free-floating.
                            helper.Owner = currentProcess.MainWindowHandle;
                            dialog.ShowDialog();
                        }
                    );
                    // Read after Invoke returns, so this relies on Invoke running the dialog to
                    // completion first.
                    if (authData.DialogOk)
                    {
                        authcallback.Continue(authData.UserName, authData.Password);
                        CallbackContinue = true;
                    }
                }
                // Runs on both branches after any Continue call; an exception thrown earlier skips
                // it and goes to the catch, keeping whatever CallbackContinue already holds.
                if (!authcallback.IsDisposed) authcallback.Dispose();
            }
            catch (Exception e)
            {
                string ErrorMessage = String.Format(WebControlHelper.Resources.InternalWebControlError, GetType().Name, e.Message);
                WebControlHelper.FixMessage(ErrorMessage, MessageLevel.Error);
            }
            return CallbackContinue;
        }

        public virtual void OnRenderProcessTerminated(IWebBrowser webbrowser, IBrowser browser, CefTerminationStatus TerminationStatus)
        {
        }

        public virtual bool CanGetCookies(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request)
        {
            return true;
        }

        public virtual bool CanSetCookie(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, Cookie cookie)
        {
            return true;
        }

        public virtual bool OnQuotaRequest(IWebBrowser webbrowser, IBrowser browser, string OriginUrl, long NewSize, IRequestCallback requestcallback)
        {
            try
            {
                // Same pattern as certificate errors: the callback is disposed and false denies
                // the requested storage quota.
                if (!requestcallback.IsDisposed) requestcallback.Dispose();
            }
            catch (Exception e)
            {
                string ErrorMessage = String.Format(WebControlHelper.Resources.InternalWebControlError, GetType().Name, e.Message);
                WebControlHelper.FixMessage(ErrorMessage, MessageLevel.Error);
            }
            return false;
        }

        public virtual void OnResourceRedirect(IWebBrowser webbrowser, IBrowser browser, IFrame frame, IRequest request, ref string NewUrl)
        {
        }

        public virtual bool OnProtocolExecution(IWebBrowser webbrowser, IBrowser browser, string Url)
        {
            // True lets the OS protocol handler run for mailto: links; every other external
            // protocol is refused.
            if (!String.IsNullOrEmpty(Url) && Url.StartsWith("mailto:"))
            {
                return true;
            }
            return false;
        }

        public virtual void OnRenderViewReady(IWebBrowser webbrowser, IBrowser browser)
        {
        }

        public virtual bool OnResourceResponse(IWebBrowser webbrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response)
        {
            return false;
        }

        public virtual IResponseFilter GetResourceResponseFilter(IWebBrowser webbrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response)
        {
            return null;
        }

        public virtual void OnResourceLoadComplete(IWebBrowser webbrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, UrlRequestStatus LoadCompletitionStatus, long ReceivedContentLength)
        {
        }

        public virtual bool OnSelectClientCertificate(IWebBrowser browserControl, IBrowser browser, bool isProxy, string host, int port, System.Security.Cryptography.X509Certificates.X509Certificate2Collection certificates, ISelectClientCertificateCallback callback)
        {
            try
            {
                // Returns false after disposing the callback, leaving certificate selection to
                // CEF's default handling.
                if (!callback.IsDisposed) callback.Dispose();
            }
            catch (Exception e)
            {
                string ErrorMessage = String.Format(WebControlHelper.Resources.InternalWebControlError, GetType().Name, e.Message);
                WebControlHelper.FixMessage(ErrorMessage, MessageLevel.Error);
            }
            return false;
        }

        public virtual void OnResourceRedirect(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response, ref string newUrl)
        {
        }
    }

    public class CustomResourceRequestHandler : ResourceRequestHandler
    {
        /// <summary>
        /// Runs for the mailto: and tel: requests routed here by GetResourceRequestHandler.
        /// </summary>
        protected override CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
        {
            WebControlHelper.OpenPageInDefaultBrowser(request.Url);
            // Cancel stops CEF from loading the URL itself once it has been handed to the default
            // browser.
            return CefReturnValue.Cancel;
        }
    }
}
