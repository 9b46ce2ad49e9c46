/*
 * Starts the CefSharp browser engine once per process and shuts it down, running both steps
 * synchronously on the main thread through EMainThreadDispatcher. Initialization either passes
 * caller settings straight to Cef.Initialize or builds default settings from the GUI language, the
 * cache helper, environment variables and a station log setting. In the default path, when the
 * identity client is authenticated, it removes stale identity server cookies and then copies the
 * client's cookies into CEF's global cookie store. Shutdown deletes identity server cookies if the
 * user signed out, then calls Cef.Shutdown. Static flags keep each step from running twice, a
 * nested visitor reports the end of a cookie scan through a TaskCompletionSource, and a method
 * interceptor writes bound method calls to a separate EDP log.
 */
using CefSharp;
using CefSharp.ModelBinding;
using CefSharp.Wpf;
using Quadato.DorvaLix.Base;
using Quadato.Net;
using Quadato.IdentityClient;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using Newtonsoft.Json;

using System.Globalization;
using Environment = System.Environment;

namespace Quadato.ObsaDex.WebControl
{
//<summary>
//Class used to initialize CEF once for a process
//</summary>   
  public class EplWebControlInitializer
  {
    /// <summary>
    /// Makes InitializeInMainThreadSync do nothing once set. In the default branch it holds the
    /// result of Cef.Initialize, so a failed start leaves it false and a later call tries again.
    /// </summary>
    private static bool _bInitialized = false;
    /// <summary>
    /// Only ShutdownInMainThreadSync sets this flag and nothing in the class clears it, so its body
    /// runs at most once per process.
    /// </summary>
    private static bool _bShutdown = false;

    /// <summary>
    /// GetIdentityClientCookies fills this during default initialization. Cookie cleanup at
    /// initialization and at shutdown reads it and skips its work while it is blank.
    /// </summary>
    private static string _identityServerUrl = string.Empty;


    /// <summary>
    /// Copied from the default settings' LogFile. It stays empty when custom settings are used or
    /// CEF was already initialized.
    /// </summary>
    internal static string LogFilePath { get; private set; } = string.Empty;
    /// <summary>
    /// Kept as a string and parsed with bool.TryParse on each intercepted call, so only a
    /// case-insensitive "true" turns on the EDP log.
    /// </summary>
    internal static string ExtentLogging { get; set; } = "false";

    /// <summary>
    /// constructor
    /// </summary>
    public EplWebControlInitializer()
    {
      // Only triggers the static initialization. Once the flag is set, further instances do not
      // start CEF again.
      Initialize();
    }

    /// <summary>
    /// constructor with initialization settings
    /// </summary>
    public EplWebControlInitializer(
      EplWebControlInitializationSettings eplWebControlinitializationSettings)
    {
      Initialize(eplWebControlinitializationSettings);
    }

    /// <summary>
    /// destructor
    /// </summary>
    ~EplWebControlInitializer()
    {
    }

    /// <summary>
    /// Initialize web control. Use default settings.
    /// </summary>
    public static void Initialize()
    {
      // A null argument makes InitializeInMainThreadSync take the default-settings branch. The
      // boxed result is discarded.
      _ = EMainThreadDispatcher.ExecuteInMainThreadSync(
                new ExecuteInQuadatoMainThreadDel3(InitializeInMainThreadSync), null);
    }

    /// <summary>
    /// Initialize web control. Use custom settings.
    /// </summary>
    public static void Initialize(EplWebControlInitializationSettings eplWebControlinitializationSettings)
    {
      // The settings reach InitializeInMainThreadSync as its object argument, where a type match
      // selects the custom branch. A null value falls back to the defaults.
      _ = EMainThreadDispatcher.ExecuteInMainThreadSync(
                new ExecuteInQuadatoMainThreadDel3(InitializeInMainThreadSync), eplWebControlinitializationSettings);
    }

    /// <summary>
    /// Shutson EplWebControl. When Cef is shutdown all EplWebControl instances become invalid. 
    /// </summary>
    public static void Shutdown()
    {
      _ = EMainThreadDispatcher.ExecuteInMainThreadSync(
                new ExecuteInQuadatoMainThreadDel3(ShutdownInMainThreadSync), null);
    }

    /// <summary>
    /// Used to register settings or JavaScript objects for the browser
    /// </summary>
    public static BindingOptions BindingOptions { get; private set; }

    /// <summary>
    /// Picks one of three branches. If CEF is already running it only records that. If custom
    /// settings are given, it initializes with them. Otherwise it builds default settings and, on
    /// success, copies the identity cookies. It returns the boxed _bInitialized.
    /// </summary>
    private static object InitializeInMainThreadSync(object obj)
    {
      if (_bInitialized == false)
      {
        // CefSharp.WPF.QUADATO: either WebControl has been already used in C# script or WebControl.exe has been previously launched

        if (CefSharp.Cef.IsInitialized == true)
        {
          // Nothing is configured in this case: no cookies, no log path and no BindingOptions.
          _bInitialized = true;

          WebControlHelper.FixMessage(
              $"EplWebControlInitializer.cs: {WebControlHelper.Resources.CefAlreadyInitalized}",
              MessageLevel.MessageLevel_Info);
        }
        else if (obj is EplWebControlInitializationSettings settings)
        {
          // In both configuring branches the cache is cleared before Cef.Initialize is called.
          WebControlCacheHelper.ClearBrowserCacheIfRequested();

          // CefSharp only honors this flag if it is set before Cef.Initialize.
          CefSharpSettings.SubprocessExitIfParentProcessClosed = true;
          //fix s #1303 v2015 CefSharp.BrowserSubprocess.exe.Config file contains xml tags beyond the allowed
          _ = CefSharp.Cef.Initialize(settings);

          // The custom branch sets the flag whatever Cef.Initialize returns, so it does not retry.
          _bInitialized = true;
        }
        else
        {
          WebControlCacheHelper.ClearBrowserCacheIfRequested();

          // Default settings
          CefSettings defaultCefSettings = new CefSettings();

          // Make Cef respect Quadato culture
          string sLocalesDirPath = PathMap.SubstitutePath("$(BIN)");
          // Example: a GUI language of "de_DE" becomes "de-DE", which gives the locale "de-DE" and
          // a locales folder of the BIN path plus "\de-DE".
          string sLocale = new Languages().GuiLanguage.GetString().Replace("_", "-");
          defaultCefSettings.LocalesDirPath = sLocalesDirPath + @"\" + sLocale;
          defaultCefSettings.Locale = sLocale;

          // DEH-3480, DEH-3494
          defaultCefSettings.CachePath = WebControlCacheHelper.GetCefCachePath();

          //fix s #1329 1.9 #1 Not possible to move own images to other image locations
          // in older version (1.7) it was already working; local file pages may reach other local files,
          // the same-origin policy stays on for all other pages
          defaultCefSettings.CefCommandLineArgs.Add("allow-file-access-from-files");
          defaultCefSettings.CefCommandLineArgs.Add("disable-gpu-compositing");

          //IDE-4636
          string portSetting = Environment.GetEnvironmentVariable("EW3_CHROMIUM_DEBUGGING_PORT");
          
          // Example: "9222" turns on remote debugging on port 9222. Zero or negative values leave
          // the port unset. Convert.ToInt32 throws on text that is not a number.
          if (!string.IsNullOrEmpty(portSetting))
          {
            int port = Convert.ToInt32(portSetting);
            if (port > 0)
            {
              defaultCefSettings.RemoteDebuggingPort = port;
            }
          }

          //EcadWebClientWidget-574 - WPF - IE11 was removed - remote store cookies in the WebControl cache by default
          defaultCefSettings.PersistUserPreferences = true;
          defaultCefSettings.PersistSessionCookies = true;

          //fix s #1277 Fehler beim launchen vom CEF3, cef log sollte ins STATION_LOG folder
          Settings eplSettings = new Settings();
          string systemErrorLogSetting = "STATION.SystemError.LogFilePath";
          // If the setting is missing, LogFile keeps its CefSettings default.
          if (eplSettings.ExistSetting(systemErrorLogSetting))
          {
            //fix s #1277 Fehler beim launchen vom CEF3, cef log sollte ins STATION_LOG folder
            string sLogFilePath = eplSettings.GetStringSetting(systemErrorLogSetting, 0);
            // Example: a setting of "C:\Logs" gives "C:\Logs\EplWebControl.log".
            defaultCefSettings.LogFile = System.IO.Path.Combine(sLogFilePath, "EplWebControl.log");
          }

          // Captured before the interceptor is built, because CefJsonInterceptor derives its EDP
          // log path from this value.
          LogFilePath = defaultCefSettings.LogFile;
          ExtendLogging(defaultCefSettings);

          // Set only in the default branch. Other branches leave BindingOptions at its previous
          // value.
          BindingOptions = new BindingOptions
          {
            MethodInterceptor = new CefJsonInterceptor(LogFilePath)
          };

          // Runs after ExtendLogging, so a blank log file disables logging even when the
          // environment asked for a severity.
          if (string.IsNullOrWhiteSpace(defaultCefSettings.LogFile))
          {
            WebControlHelper.FixMessage(
                "EplWebControlInitializer.cs: Disable EplWebControl.log",
                MessageLevel.MessageLevel_Info);
            defaultCefSettings.LogSeverity = LogSeverity.Disable;
          }

          CefSharpSettings.SubprocessExitIfParentProcessClosed = true;

          // Unlike the custom branch, this keeps the real result, so cookies are copied only after
          // a successful start.
          _bInitialized = CefSharp.Cef.Initialize(defaultCefSettings);

          if (_bInitialized == true)
          {
            //PTWS-3778 EplAdminUtil Browser - Authentication - Cookies 
            string identityClientCookies = string.Empty;

            if (EIdentityClientService.Instance.Value.Authenticated)
            {
              // Fills both the cookie JSON and _identityServerUrl. Stale cookies are removed
              // whether or not this call succeeds, as long as it produced a URL.
              bool bSuccess = EIdentityClientService.Instance.Value.GetIdentityClientCookies(ref identityClientCookies, ref _identityServerUrl);
              DeleteWrongIdentityServerCookies();

              if (bSuccess)
              {
                try
                {
                  bool bAllSetSuccess = true;

                  // Expects a JSON array of System.Net.Cookie. A null or empty list is reported as
                  // missing, and a parse error goes to the catch below.
                  List<System.Net.Cookie> cookies = JsonConvert.DeserializeObject<List<System.Net.Cookie>>(identityClientCookies);

                  if (cookies != null && cookies.Count > 0)
                  {
                    foreach (System.Net.Cookie cookie in cookies)
                    {
                      // The &= lets one failure mark the whole set as failed while the loop still
                      // tries the remaining cookies. Every cookie is stored for _identityServerUrl
                      // with SameSite set to NoRestriction.
                      bAllSetSuccess &= CefSharp.Cef.GetGlobalCookieManager().SetCookie(_identityServerUrl,
                          new CefSharp.Cookie()
                          {
                            Name = cookie.Name,
                            Value = cookie.Value,
                            Secure = cookie.Secure,
                            HttpOnly = cookie.HttpOnly,
                            Path = cookie.Path,
                            Expires = cookie.Expires,
                            SameSite = CefSharp.Enums.CookieSameSite.NoRestriction
                          });
                    }

                    if (bAllSetSuccess == false)
                    {
                      WebControlHelper.FixMessage(
                          WebControlHelper.Resources.SettingAuthenticationCookiesError,
                          MessageLevel.MessageLevel_Warning);
                    }
                  }
                  else
                  {
                    WebControlHelper.FixMessage(
                        WebControlHelper.Resources.AuthenticationCookiesMissing,
                        MessageLevel.MessageLevel_Warning);
                  }
                }
                catch (Exception ex)
                {
                  WebControlHelper.FixMessage(
                      WebControlHelper.Resources.SettingAuthenticationCookiesError + ex.Message,
                      MessageLevel.MessageLevel_Warning);
                }
              }
              else
              {
                WebControlHelper.FixMessage(
                   WebControlHelper.Resources.AuthenticationCookiesMissing,
                   MessageLevel.MessageLevel_Warning);
              }
            }
          }
        }
      }
      return _bInitialized;
    }

    private static void ExtendLogging(CefSettings cefSettings)
    {
      // Parses case-insensitively, so "verbose" selects LogSeverity.Verbose. Unparsable values
      // leave the severity unchanged.
      string logSeverityParameter = Environment.GetEnvironmentVariable("QUADATO_CEF_LOG_SEVERITY");
      //CMEMIA-2085 - EplWebControl.log is not created
      if (!string.IsNullOrEmpty(logSeverityParameter) && Enum.TryParse(logSeverityParameter, true, out LogSeverity cefLog_SeverityValue))
      {
        cefSettings.LogSeverity = cefLog_SeverityValue;
      }
    }

    /// <summary>
    /// Cookies are removed only when the identity client reports a sign-out and initialization
    /// recorded a server URL. Cef.Shutdown runs either way.
    /// </summary>
    private static object ShutdownInMainThreadSync(object obj)
    {
      if (_bShutdown == false)
      {
        //delete cookies only if user signed out from GUI
        //PTWS-3778 EplAdminUtil Browser - Authentication - Cookies 
        if (EIdentityClientService.Instance.Value.Signedout && !string.IsNullOrWhiteSpace(_identityServerUrl))
        {
          List<Cookie> lIdentityServerCookies = new List<Cookie>();
          bool bDeleteSuccess = true;

          try
          {
            //PTWS-4328 Admin - GUI Abmelden - Desktop Business Openid-Verbindung wird nicht geschlossen, bei Admin schon
            string domain = string.Empty;
            try
            {
              // Only the host is used for matching. A malformed URL is swallowed and leaves the
              // domain empty.
              Uri uri = new Uri(_identityServerUrl);
              domain = uri.Host;
            }
            catch (Exception)
            {
            }

            // Blocks the main thread until CEF returns every cookie in the global store.
            IEnumerable<Cookie> globalCookies = CefSharp.Cef.GetGlobalCookieManager().VisitAllCookiesAsync().GetAwaiter().GetResult();

            foreach (Cookie cookie in globalCookies)
            {
              // A plain substring test, so a cookie domain of "." plus the host matches as well as
              // the bare host.
              if (cookie.Domain.Contains(domain))
              {
                lIdentityServerCookies.Add(cookie);
              }
            }

            foreach (var cookie in lIdentityServerCookies)
            {
              // Deletes by URL and cookie name. A negative count marks the whole run as failed.
              int result = CefSharp.Cef.GetGlobalCookieManager().DeleteCookiesAsync(_identityServerUrl, cookie.Name).GetAwaiter().GetResult();

              bDeleteSuccess &= (result >= 0);
            }
          }
          catch (Exception ex)
          {
            WebControlHelper.FixMessage(
              "Exception thrown while deleting Identity Server authentication cookies! " + ex.Message,
              MessageLevel.MessageLevel_Info);
          }
          finally
          {
            // Reports after the scan even if it threw. Finding no cookies takes priority over a
            // delete failure.
            if (lIdentityServerCookies.Count <= 0)
            {
              WebControlHelper.FixMessage(
                  "Identity Server authentication cookies not found!",
                  MessageLevel.MessageLevel_Info);
            }
            else if (!bDeleteSuccess)
            {
              WebControlHelper.FixMessage(
                  "Identity Server authentication cookies could not be deleted!",
                  MessageLevel.MessageLevel_Info);
            }
          }
        }

        // Runs whether or not the cookie cleanup above succeeded, because its exceptions are
        // caught.
        CefSharp.Cef.Shutdown();

        _bShutdown = true;
      }

      return _bShutdown;
    }

    /// <summary>
    /// Delete cookies not related to identity server url.
    /// </summary>
    private static void DeleteWrongIdentityServerCookies()
    {
      // Marks domain cookies that cover the identity server for deletion during a scan. If the
      // scan cannot start or times out, it falls back to deleting every cookie for the server URL.
      // All exceptions are swallowed.
      if (!string.IsNullOrWhiteSpace(_identityServerUrl))
      {
        try
        {
          string domain = string.Empty;

          try
          {
            Uri uri = new Uri(_identityServerUrl);
            domain = uri.Host;
            // Example: host "auth.corp" becomes ".auth.corp", so the visitor targets domain
            // cookies that cover that host.
            domain = $".{domain}";
          }
          catch (Exception)
          {
          }

          if (!string.IsNullOrWhiteSpace(domain))
          {
            bool result = true;
            // The visitor completes this task on the last cookie or on Dispose, and this method
            // waits on it.
            TaskCompletionSource<bool> CookieVisitTask = new TaskCompletionSource<bool>(false);
            CookieVisitor cookiesVisitor = new CookieVisitor(domain, CookieVisitTask);
            result = CefSharp.Cef.GetGlobalCookieManager().VisitAllCookies(cookiesVisitor);
            if (result == true)
            {
              // Waits up to 10 seconds. On timeout the task is canceled, which makes the visitor's
              // next Visit call stop the scan.
              result = CookieVisitTask.Task.Wait(10000);
              if (result == false)
              {
                CookieVisitTask.TrySetCanceled();
              }
            }
            else
            {
              result = false;
            }

            if (result == false)
            {
              // Fallback used when the scan was not started or did not finish in time.
              _ = CefSharp.Cef.GetGlobalCookieManager().DeleteCookies(_identityServerUrl);
            }
          }
        }
        catch (Exception)
        {
        }
      }
    }

    /// <summary>
    /// Utility class that can be used to access all cookies.
    /// </summary>
    public class CookieVisitor : ICookieVisitor
    {
      private string _domain = string.Empty;
      /// <summary>
      /// Shared with the waiting caller. Completion signals the end of the scan and cancellation
      /// asks the visitor to stop.
      /// </summary>
      private TaskCompletionSource<bool> _completionSource = new TaskCompletionSource<bool>(false);

      public CookieVisitor(string domain, TaskCompletionSource<bool> completionSource)
      {
        _domain = domain;
        _completionSource = completionSource;
      }

      /// <summary>
      /// Dispose.
      /// </summary>
      public void Dispose()
      {
        // Completes the task if the scan ends without reaching the last-cookie branch.
        // TrySetResult does nothing if the task is already completed or canceled.
        if (_completionSource != null)
        {
          _ = _completionSource.TrySetResult(true);
        }
      }

      /// <summary>
      /// Visit.
      /// </summary>
      /// <param name="cookie"></param>
      /// <param name="count"></param>
      /// <param name="total"></param>
      /// <param name="deleteCookie"></param>
      /// <returns></returns>
      public bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie)
      {
        // Returning false stops CEF's scan once the waiting caller has timed out.
        if (_completionSource != null && (_completionSource.Task != null && _completionSource.Task.IsCanceled))
        {
          return false;
        }

        // Only domain cookies, those starting with ".", whose domain contains the target (ignoring
        // case) are deleted. Host-only cookies are always kept.
        if (cookie.Domain.StartsWith(".") && cookie.Domain.ToLower(CultureInfo.InvariantCulture).Contains(_domain.ToLower(CultureInfo.InvariantCulture)))
        {
          deleteCookie = true;
        }
        else
        {
          deleteCookie = false;
        }

        // The count is zero-based. With a total of 5, the call with count 4 completes the task and
        // ends the scan.
        if (count == total - 1)
        {
          if (_completionSource != null)
          {
            _ = _completionSource.TrySetResult(true);
          }

          return false;
        }

        return true;
      }
    }

    //PTWS-493878 [EDEV_24.1][QUADATO CEF] Smart Client - Warning of missing EDP_LOG_LEVEL setting
    private class CefJsonInterceptor : IMethodInterceptor
    {
      private readonly string _edpLogPath;

      /// <summary>
      /// A blank path leaves _edpLogPath null, which turns off EDP logging in Intercept.
      /// </summary>
      public CefJsonInterceptor(string cefLogFile)
      {
        if (string.IsNullOrWhiteSpace(cefLogFile))
          return;

        var dir = Path.GetDirectoryName(cefLogFile);
        var logFile = Path.GetFileNameWithoutExtension(cefLogFile);
        var ext = Path.GetExtension(cefLogFile);
        // Example: "C:\Logs\EplWebControl.log" becomes "C:\Logs\EplWebControlEDP.log".
        logFile += "EDP";

        _edpLogPath = Path.Combine(dir ?? string.Empty, logFile + ext);

        if (!File.Exists(_edpLogPath))
        {
          // Creates an empty file and closes its handle right away, so later appends find it
          // present.
          File.Create(_edpLogPath).Dispose();
        }
      }

      public object Intercept(Func<object[], object> method, object[] parameters, string methodName)
      {
        // Checked on every call, so changing ExtentLogging takes effect without restarting CEF.
        bool bExtendLog = bool.TryParse(ExtentLogging, out bool res) && res && _edpLogPath != null;

        if (bExtendLog)
        {
          File.AppendAllText(_edpLogPath, PrepareLogLine(methodName, parameters, @"method started"));
        }

        // The bound method always runs. If it throws, no end line is written.
        var result = method(parameters);

        if (bExtendLog)
        {
          File.AppendAllText(_edpLogPath, PrepareLogLine(methodName, parameters, "method ended ", result));
        }

        return result;
      }

      private static string PrepareLogLine(string methodName, object[] parameters, string entryPoint = "", object result = null)
      {
        try
        {
          var sb = new StringBuilder();
          sb.Append(DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss:ffff"));

          if (!string.IsNullOrWhiteSpace(entryPoint))
          {
            sb.Append($@" {entryPoint}");
          }

          sb.Append(@": ");
          sb.Append(methodName);
          sb.Append(@",");


          if (parameters.Length > 0)
          {
            sb.Append(@" arguments: ");

            foreach (var p in parameters)
            {
              // Arguments whose text is longer than 256 characters are replaced by a placeholder.
              // A null argument throws here, and the catch returns an error line instead.
              if (p.ToString().Length > 256)
              {
                sb.Append(@"argument bigger that 256 bytes");
              }
              else
              {
                sb.Append(p);
              }

              sb.Append(@", ");
            }

            // Strips the trailing ", " left after the last argument.
            sb.Remove(sb.Length - 2, 2);
          }

          // Null results and void methods log no returned value.
          if (result != null)
          {
            sb.Append($@" returned value: {result}");
          }

          sb.Append(Environment.NewLine);

          return sb.ToString();
        }
        catch (Exception e)
        {
          // Logging failures become a single error line, so the intercepted call itself is not
          // interrupted.
          return @"Error when preparing log: " + e.Message + Environment.NewLine;
        }

      }
    }
  }
}
