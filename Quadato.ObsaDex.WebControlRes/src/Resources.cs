/*
 * Supplies localized interface text for a web control by looking up named strings in an embedded
 * resource set for a chosen culture. Each property passes its own key to one private lookup
 * helper, which asks a shared ResourceManager for that entry under the current Culture value.
 * Nothing is cached, so changing Culture after construction affects every later read. One property
 * builds an HTML error page from several entries and leaves a placeholder in it.
 */
using System.Text;
using System.Resources;
using System.Globalization;

namespace Quadato.ObsaDex.WebControlRes
{
    public class Resources
    {
        public Resources(CultureInfo ci)
        {
            this.Culture = ci;
        }

        /// <summary>
        /// Each instance creates its own manager. The base name must match the embedded resource's
        /// full name in this assembly, or lookups throw MissingManifestResourceException.
        /// </summary>
        private ResourceManager resman = new ResourceManager("Quadato.ObsaDex.WebControlRes.Resource", typeof(Resources).Assembly);

        /// <summary>
        /// If this is null, ResourceManager uses the current thread's UI culture.
        /// </summary>
        public CultureInfo Culture { get; set; }
        /// <summary>
        /// Returns null when the key is found neither in the culture nor in its fallbacks. Each
        /// property's key must therefore match a resource name exactly, misspellings included.
        /// </summary>
        string GetString(string name)
        {
            return this.resman.GetString(name, Culture);
        }

        /// <summary>
        /// Each simple property does one lookup, under a key equal to its own name.
        /// </summary>
        public string Backward { get { return GetString("Backward"); } }
        public string Copy { get { return GetString("Copy"); } }
        public string Cut { get { return GetString("Cut"); } }
        public string LoadErrorHtml
        {
            get
            {
                // The href holds a literal {0} that this property does not fill, so
                // string.Format(LoadErrorHtml, url) would put the url there. A missing entry is
                // concatenated as empty text.
                return
                       @"<html><head><Title>" + GetString("LoadErrorHtmlTitle") + "</Title></head>" +
                       "<body><div style=\"font-family: Verdana, Arial, Sans-Serif; text-align:center; vertical-align: middle;\">" +
                       "<h2>" + GetString("LoadErrorHtmlFailedToLoad") + "</h2>" +
                       "<p>" + GetString("LoadErrorHtmlErrorCode") + "</p>" +
                       "<p><a href=\"{0}\">" + GetString("LoadErrorHtmlRetry") + "</a></p></div></body></html>";
            }
        }
        public string Forward { get { return GetString("Forward"); } }
        public string Paste { get { return GetString("Paste"); } }
        public string Reload { get { return GetString("Reload"); } }
        public string Print { get { return GetString("Print"); } }
        public string CopyLinkAddress { get { return GetString("CopyLinkAddress"); } }
        public string InternalWebControlError { get { return GetString("InternalWebControlError"); } }
        public string ZoomIn { get { return GetString("ZoomIn"); } }
        public string ZoomOut { get { return GetString("ZoomOut"); } }
        public string ZoomReset { get { return GetString("ZoomReset"); } }
        public string Find { get { return GetString("Find"); } }
        public string FindNext { get { return GetString("FindNext"); } }
        public string FindPrevious { get { return GetString("FindPrevious"); } }
        public string CloseFindBar { get { return GetString("CloseFindBar"); } }
        public string CefAlreadyInitalized { get { return GetString("CefAlreadyInitalized"); } }
        public string NoECloudService { get { return GetString("NoECloudService"); } }
        public string CannotOpenPageInNewTab { get { return GetString("CannotOpenPageInNewTab"); } }
        public string ServiceNotReachable { get { return GetString("ServiceNotReachable"); } }
        public string AuthenticationInfo { get { return GetString("AuthenticationInfo"); } }
        public string AuthenticationRealm { get { return GetString("AuthenticationRealm"); } }
        public string ClearBrowserCacheError { get { return GetString("ClearBrowserCacheError"); } }
        public string ClearBrowserCacheSucess { get { return GetString("ClearBrowserCacheSucess"); } }
        public string SettingAuthenticationCookiesError { get { return GetString("SettingAuthenticationCookiesError"); } }
        public string AuthenticationCookiesMissing { get { return GetString("AuthenticationCookiesMissing"); } }
        public string OriginCaption { get { return GetString("OriginCaption"); } }
        public string InitializationFatalError { get { return GetString("InitializationFatalError"); } }
    }
}
