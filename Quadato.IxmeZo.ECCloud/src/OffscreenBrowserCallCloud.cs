/*
 * Adapts the offscreen browser base for the cloud job. It reports whether an archive import is in
 * progress and exposes the same script host objects as the interactive browsers, then runs the
 * shared setup. It prefixes messages with the cloud title and builds the browser's proxy
 * command-line switch from the application's proxy settings. Proxy credentials are supplied
 * when the browser raises a basic authentication request that comes from the configured proxy.
 */
using Quadato.ECBridge;
using Quadato.DorvaLix.Base;
using Quadato.IxmeZo.EC;
using Quadato.ObsaDex.WebView2WebControl;
using Microsoft.Web.WebView2.Core;

namespace Quadato.IxmeZo.ECCloud
{
    internal class OffscreenBrowserCallCloud : OffscreenBrowserCallBase
    {
        protected override bool IsImportRunning()
        {
            return EdzHandler.IsImportRunning();
        }

        protected override void InitBrowser()
        {
            CogineerInit.AddHostObjectsToScripts(_webView2.CoreWebView2);
            CogineerInit.Init();

            _webView2.CoreWebView2.BasicAuthenticationRequested += BasicAuthenticationRequested;
        }

        protected override string GetMessagePrefix()
        {
            return XEcResstringProvider.GetCloudTitle();
        }

        protected override string GetAdditionalBrowserArguments()
        {
            EProxyInfo proxySettings = EProxyService.getProxySettings();

            var proxyAddress = "";
            var proxyScript = "";
            if (proxySettings.Active)
            {
                if (!string.IsNullOrWhiteSpace(proxySettings.ProxyScriptAddress))
                {
                    proxyScript = proxySettings.ProxyScriptAddress;
                }
                else if (!string.IsNullOrWhiteSpace(proxySettings.ProxyAddress))
                {
                    proxyAddress = proxySettings.ProxyAddress + ":" + proxySettings.ProxyPort;
                }
            }

            // A PAC script takes precedence over an explicit host and port. With neither, the
            // system proxy is used only when the proxy is active and set to use it; otherwise
            // every connection goes direct. For example, active with address "proxy", port 8080
            // and no script gives --proxy-server="proxy:8080".
            if (!string.IsNullOrEmpty(proxyScript))
            {
                return $"--proxy-pac-url=\"{proxyScript}\"";
            }

            if (!string.IsNullOrEmpty(proxyAddress))
            {
                return $"--proxy-server=\"{proxyAddress}\"";
            }

            if (proxySettings.Active && proxySettings.UseSystemProxy)
            {
                return null;
            }

            return $"--proxy-server=\"direct://\"";
        }

        private void BasicAuthenticationRequested(object sender, CoreWebView2BasicAuthenticationRequestedEventArgs e)
        {
            EProxyInfo proxyInfo = EProxyService.getProxySettings();
            if (proxyInfo.Active && EplWebView2WebControl.IsProxyChallenge(proxyInfo, e.Uri))
            {
                var user = string.IsNullOrEmpty(proxyInfo.Domain) ? proxyInfo.User : $@"{proxyInfo.Domain}\{proxyInfo.User}";
                e.Response.UserName = user;
                e.Response.Password = proxyInfo.Password;
            }
        }
    }
}
