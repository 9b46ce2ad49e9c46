/*
 * Sets up a WPF WebView2 control on the main thread. It creates a browser environment that uses a
 * per-control user data folder under the cache storage, the GUI language, and extra command-line
 * arguments for logging, proxy and the control itself, and then turns on scripting, host objects
 * and web messages. When the identity client is authenticated, it reads the sign-in cookies from
 * JSON, adds them to the control's cookie store and keeps the identity server URL in a static
 * field. Shutdown uses that field to delete the server's cookies after sign-out and then disposes
 * the control. Initialize and Shutdown both run their work on the main thread and block until it
 * finishes; the static _webView2 that Shutdown disposes is the control last initialized.
 */
using Quadato.DorvaLix.Base;
using Quadato.ObsaDex.WebView2WebControl.Helper;
using Quadato.IdentityClient;
using Quadato.Net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;

namespace Quadato.ObsaDex.WebView2WebControl
{
	/// <summary>
	/// All state is static, so every instance and every control in the process shares one cached
	/// argument set, one identity server URL and one shutdown flag.
	/// </summary>
	public class EplWebView2Initializer
	{
		#region functions

		// ctor
		public EplWebView2Initializer() { EplWebView2Initializer.Initialize(null); }
		~EplWebView2Initializer() {  } // destructor

		/// <summary>
		/// Stores the control for a later Shutdown and starts creating its default CoreWebView2 on
		/// the control's dispatcher; it returns without waiting, and none of the options built by
		/// Initialize apply to this path.
		/// </summary>
		public static void InitializeAsync(WebView2 webView2)
		{
			_webView2 = webView2;
			webView2.Dispatcher.Invoke(async () => { await webView2.EnsureCoreWebView2Async(); });
		}

		/// <summary>
		/// The control is passed through as the untyped argument of InitializeInMainThreadSync,
		/// whose boxed bool result is the initialized state. A null control (the parameterless
		/// constructor) is ignored and leaves the stored control for Shutdown unchanged.
		/// </summary>
		public static void Initialize(WebView2 webView2)
		{
			if (webView2 == null)
				return;
			_webView2 = webView2;
            EMainThreadDispatcher.ExecuteInMainThreadSync(InitializeInMainThreadSync, webView2);
		}

		public static void Shutdown()
		{
            EMainThreadDispatcher.ExecuteInMainThreadSync(ShutdownInMainThreadSync, _webView2);
		}

        /// <summary>
        /// Set after the first shutdown, so later calls return at once without touching cookies or
        /// disposing again.
        /// </summary>
        private static bool _bShutdown = false;
        /// <summary>
        /// Filled by GetIdentityClientCookies during initialization; shutdown deletes cookies only
        /// when it is non-blank.
        /// </summary>
        private static string _identityServerUrl = string.Empty;

		#endregion
		// Private members used for initialization of the WebView2 instances
        private static WebView2 _webView2 = null;

        // Cache additional browser argument strings
        private static bool   _useCachedBrowserArguments       = false;
        /// <summary>
        /// Logging and proxy arguments are computed on the first initialization and reused for
        /// every later control, so registry or proxy changes made afterwards are not picked up.
        /// </summary>
        private static string _cachedProxyBrowserArguments    = null;
        private static string _cachedLoggingBrowserArguments  = null;

		#region helper functions

		/// <summary>
		/// Steps run in order: skip if already initialized, pick the data folder, build the
		/// argument string, create the environment, attach it to the control, apply settings, then
		/// add the sign-in cookies.
		/// </summary>
		private static async Task<object> InitializeInMainThreadSync(object obj)
        {
			var webView2 = obj as WebView2;

			// A control whose core object already exists is left unchanged and reported as
			// initialized.
			Wv2.IsInitialized = webView2.CoreWebView2 != null;
			if (Wv2.IsInitialized)
				return Wv2.IsInitialized;

			// Any requested cache clearing happens before the environment below opens the user
			// data folder.
			WebView2UserDataHelper.ClearBrowserCacheIfRequested();

			string strBinPath = PathMap.SubstitutePath("$(BIN)");
			var webControl = webView2 as EplWebView2WebControl;

			// Plain WebView2 controls, and web controls without a subpath, share the cache storage
			// root; a control with subpath "A" gets its own folder, cache root\A.
			string strUserDataFolder = webControl?.GetUserDataSubpath() == null
				? WebView2UserDataHelper.GetCacheStorage()
				: Path.Combine(WebView2UserDataHelper.GetCacheStorage(), webControl.GetUserDataSubpath());

			string strDebuggingPort = Environment.GetEnvironmentVariable("EW3_CHROMIUM_DEBUGGING_PORT");
			if (!string.IsNullOrEmpty(strDebuggingPort))
			{
				int debuggingPort = Convert.ToInt32(strDebuggingPort);
			}

			// log file for the browser logging
			string strLogFile = "";
			// A folder of C:\Logs in this setting gives C:\Logs\EplWebControl.log; without the
			// setting the path stays empty and no logging arguments are built.
			Quadato.DorvaLix.Base.Settings settings = new Quadato.DorvaLix.Base.Settings();
			string strLogFileSetting = "STATION.SystemError.LogFilePath";
			if (settings.ExistSetting(strLogFileSetting))
			{
				string strLogPath = settings.GetStringSetting(strLogFileSetting, 0);
				strLogFile = Path.Combine(strLogPath, "EplWebControl.log");
			}

			if (string.IsNullOrWhiteSpace(strLogFile))
				WebControlHelper.FixMessage("EplWebControlInitializer.cs: Disable EplWebControl.log", MessageLevel.Message);

			// logging, proxy and control specific arguments
			string[] additionalArguments = new string[3];
			// Slot 0 holds logging, slot 1 proxy and slot 2 control-specific arguments; only slots
			// 0 and 1 are cached.
			if (!_useCachedBrowserArguments)
			{
				additionalArguments[0] = string.IsNullOrWhiteSpace(strLogFile) ? null : GetAdditionalBrowserArgumentsForLogging(strLogFile);
				_cachedLoggingBrowserArguments = additionalArguments[0];
				additionalArguments[1] = GetAdditionalBrowserArgumentsForProxy();
				_cachedProxyBrowserArguments = additionalArguments[1];
				_useCachedBrowserArguments = true;
			}
			else
			{
				additionalArguments[0] = _cachedLoggingBrowserArguments;
				additionalArguments[1] = _cachedProxyBrowserArguments;
			}

			if (webControl != null)
			{
				if (!string.IsNullOrWhiteSpace(webControl.GetAdditionalBrowserArguments()))
					additionalArguments[2] = webControl.GetAdditionalBrowserArguments();
			}

			string strBrowserArguments = string.Join(" ", additionalArguments.Where(s => !string.IsNullOrWhiteSpace(s)));
			if (string.IsNullOrWhiteSpace(strBrowserArguments))
				strBrowserArguments = null;

			// The GUI language uses underscores, so "de_DE" becomes the "de-DE" form that the
			// environment options take.
			string strLanguage = new Languages().GuiLanguage.GetString().Replace("_", "-");

			var options = new CoreWebView2EnvironmentOptions(strBrowserArguments, strLanguage);
			// A null browser folder means the installed WebView2 runtime is used;
			// ConfigureAwait(true) keeps the continuation on the main thread, which the control
			// calls below need.
			CoreWebView2Environment environment = await CoreWebView2Environment.CreateAsync(null, strUserDataFolder, options).ConfigureAwait(true);

			await webView2.EnsureCoreWebView2Async(environment);

			// Success is flagged only when the core object really exists after the attach.
			if (webView2 != null && webView2.CoreWebView2 != null)
				Wv2.IsInitialized = true;

			if (Wv2.IsInitialized)
			{
				webView2.CoreWebView2.Settings.AreHostObjectsAllowed = true;
				webView2.CoreWebView2.Settings.AreDefaultScriptDialogsEnabled = true;
				webView2.CoreWebView2.Settings.IsScriptEnabled = true;
				webView2.CoreWebView2.Settings.IsWebMessageEnabled = true;

				string strCookies = string.Empty;
				// GetIdentityClientCookies returns the cookies as a JSON list and also fills the
				// identity server URL that shutdown needs later.
				if (EIdentityClientService.Instance.Value.Authenticated)
				{
					bool bCookiesAvailable = EIdentityClientService.Instance.Value.GetIdentityClientCookies(ref strCookies, ref _identityServerUrl);
					if (bCookiesAvailable)
					{
						try
						{
							List<CoreWebView2Cookie> existingCookies = await webView2.CoreWebView2.CookieManager.GetCookiesAsync(_identityServerUrl);

							CoreWebView2Cookie cookie = null;
							// Each cookie is copied by name, value, domain and path only, so other
							// attributes such as expiry or secure flags are not carried over.
							List<Cookie> identityCookies = JsonConvert.DeserializeObject<List<Cookie>>(strCookies);
							if (identityCookies != null)
							{
								foreach (Cookie identityCookie in identityCookies)
								{
									cookie = webView2.CoreWebView2.CookieManager.CreateCookie(identityCookie.Name, identityCookie.Value, identityCookie.Domain, identityCookie.Path);
									webView2.CoreWebView2.CookieManager.AddOrUpdateCookie(cookie);
								}

								// cookie is still null only when the JSON list was empty, which is
								// reported as an error.
								if (cookie == null)
									WebControlHelper.FixMessage(WebControlHelper.Resources.SettingAuthenticationCookiesError, MessageLevel.Error);
							}
						}
						catch (Exception ex)
						{
							// Any failure while reading or adding cookies is reported with the
							// exception message appended.
							WebControlHelper.FixMessage(string.Concat(WebControlHelper.Resources.SettingAuthenticationCookiesError, ex.Message), MessageLevel.Error);
						}
					}
					else
					{
						// Signed in but no cookies returned is reported only as a warning;
						// initialization still succeeds.
						WebControlHelper.FixMessage(WebControlHelper.Resources.AuthenticationCookiesMissing, MessageLevel.Warning);
					}
				}
			}

			return Wv2.IsInitialized;
		}

		private static async Task<object> ShutdownInMainThreadSync(object obj)
		{
			if (_bShutdown)
				return _bShutdown;

			var webView2 = obj as WebView2;

			// remove the identity server authentication cookies after sign out
			if (EIdentityClientService.Instance.Value.Signedout && !string.IsNullOrWhiteSpace(_identityServerUrl))
			{
				// Runs only after sign-out and only if initialization stored an identity server
				// URL.
				List<CoreWebView2Cookie> lIdentityServerCookies = new List<CoreWebView2Cookie>();
				bool bDeleteSuccess = true;
				try
				{
					string domain = string.Empty;
					try
					{
						// If the URL cannot be parsed, domain stays empty and Contains below
						// matches every cookie returned for the URL.
						Uri uri = new Uri(_identityServerUrl);
						domain = uri.Host;
					}
					catch (Exception)
					{
					}

					// Only cookies whose domain contains the server host are deleted; host a.b
					// matches a cookie domain of .a.b.
					List<CoreWebView2Cookie> lAllCookies = await webView2.CoreWebView2.CookieManager.GetCookiesAsync(_identityServerUrl);
					foreach (CoreWebView2Cookie c in lAllCookies)
					{
						if (c.Domain.Contains(domain))
							lIdentityServerCookies.Add(c);
					}

					foreach (CoreWebView2Cookie cookie in lIdentityServerCookies)
						webView2.CoreWebView2.CookieManager.DeleteCookie(cookie);
				}
				catch (Exception ex)
				{
					WebControlHelper.FixMessage("Exception thrown while deleting Identity Server authentication cookies! " + ex.Message, MessageLevel.Message);
				}
				finally
				{
					// Runs even after an exception, so a failure before any cookie was collected
					// is also reported as cookies not found.
					if (lIdentityServerCookies.Count == 0)
						WebControlHelper.FixMessage("Identity Server authentication cookies not found!", MessageLevel.Message);
					else if (!bDeleteSuccess)
						WebControlHelper.FixMessage("Identity Server authentication cookies could not be deleted!", MessageLevel.Message);
				}
			}

			// The control is disposed whether or not cookies were removed; it is null when
			// no control was initialized.
			webView2?.Dispose();
			_bShutdown = true;
			return _bShutdown;
		}


        // Extract proxy settings from the "bar tour codes" and configure command
        // line arguments for the WebView2 control, so it uses desired proxy.
        private static string GetAdditionalBrowserArgumentsForProxy()
        {
            // get proxy settings
            EProxyInfo proxyInfo = EProxyService.getProxySettings();

            // At most one of these two strings is filled, and the script address takes priority.
            string strProxyServerForWbControl = "";
            string strProxyScriptAddress      = "";

            // classification of proxy config:
            // - proxy info set (explicit proxy by bar tours)
            // - autoconfig proxy script
            // - get proxy from browser/IE
            // - no proxy/use direct connection

            // bar tour code proxy info set
            if (proxyInfo.Active)
            {
                // An explicit address "proxy" with port 8080 gives --proxy-server="proxy:8080".
                if (!string.IsNullOrWhiteSpace(proxyInfo.ProxyScriptAddress))
                {
                    // use autoconfig script
                    strProxyScriptAddress = proxyInfo.ProxyScriptAddress;
                }
                else if (!string.IsNullOrWhiteSpace(proxyInfo.ProxyAddress))
                {
                    // use proxy info
                    strProxyServerForWbControl = proxyInfo.ProxyAddress + ":" + proxyInfo.ProxyPort;
                }
            }

            // argument for web2view proxy script
            if (!string.IsNullOrEmpty(strProxyScriptAddress))
            {
                // Address values are quoted so they pass as a single argument.
                return "--proxy-pac-url=\"" + strProxyScriptAddress + "\"";
            }

            // argument for web2view proxy
            if (!string.IsNullOrEmpty(strProxyServerForWbControl))
            {
                return "--proxy-server=\"" + strProxyServerForWbControl + "\"";
            }

            // use proxy from system browser
            if (proxyInfo.Active && proxyInfo.UseSystemProxy)
                return null; // DO NOT modify default behaviour

            // no proxy -> direct connection
            return "--proxy-server=\"direct://\"";
        }


        
        //-----------------------------------------------------------------------------------------------------------
        // Extract log level and construct argument command line string for logging mechanism
        private static string GetAdditionalBrowserArgumentsForLogging(string strLogFile)
        {
            string str = null;
		    // Without this key or its LogLevel value, str stays null and no logging arguments are
		    // added.
		    Microsoft.Win32.RegistryKey REGKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Quadato\Quadato W3\WebControlLogging");
		    if(REGKey != null)
		    {
			    if(REGKey.GetValue("LogLevel") != null)
			    {
                    //-----------------------------------------------------------------------------------------------------------
				    // recommended usage log-level with chromium.exe
				    // --log-level=0 -> LOGSEVERITY_VERBOSE
				    // --log-level=1 -> LOGSEVERITY_INFO		
				    // --log-level=2 -> LOGSEVERITY_WARNING	
				    // --log-level=3 -> LOGSEVERITY_ERROR	
                    // --v=1         -> Verbosity level
                    //-----------------------------------------------------------------------------------------------------------

				    string strLogLevel = REGKey.GetValue("LogLevel").ToString();
				    // Values other than "1" to "5" leave str null, so logging stays off.
				    switch(strLogLevel)
				    {
				    case "1":		// Verbose(0)
					    str = "--enable-logging --v=1 --log-file=\"" + strLogFile + "\"";
					    break;
				    case "2":		// Info(1)
					    str = "--enable-logging --log-level=0 --log-file=\"" + strLogFile + "\"";
					    break;
				    case "3":		// Warning(2)
					    str = "--enable-logging --log-level=1 --log-file=\"" + strLogFile + "\"";
					    break;
				    case "4":		// Error(3)
					    str = "--enable-logging --log-level=2 --log-file=\"" + strLogFile + "\"";
					    break;
				    case "5":		// Fatal(4)
					    str = "--enable-logging --log-level=3 --log-file=\"" + strLogFile + "\"";
					    break;
				    }
			    }
		    }
            return str;
        }
		#endregion
	}
}
