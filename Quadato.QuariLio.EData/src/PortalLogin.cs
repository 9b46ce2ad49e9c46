/*
 * Logs this client in to a web portal with URL-encoded form posts, either blocking or
 * asynchronously, and keeps the outcome in static state that other code reads through getters and
 * URL helpers. A login first needs a session id, which a "getversion" post returns in a PHPSESSID
 * cookie. It then needs a check string built from that id, and only then is the login post sent
 * with dongle, credentials, license flags and client version. The server's verdict comes back in a
 * "result" cookie, and the response body is parsed for the server's version. The asynchronous path
 * runs its steps on thread-pool callbacks, moves back to the captured UI dispatcher, and raises
 * two events when it ends. The last user, password and URL are cached so repeated calls with
 * unchanged settings skip the network until changedLoginData clears them.
 */
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.SOA.Utils;
using LorroVo.Utils;
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using System.Windows.Threading;
using Quadato.DorvaLix.System;

namespace Quadato.QuariLio.EData
{
  /// <summary>
  /// Static-only holder of portal login state. Every member is static, so all callers in the
  /// process share one session id, one result and one cached set of credentials.
  /// </summary>
  public class PortalLogin
  {
    /// <summary>
    /// The last user, password and login URL tried, set before each post. Matching values make
    /// loginAndUpdateUrl and beginlogin return without posting again.
    /// </summary>
    private static string mLastuserName = "";
    private static string mLastuserPassword = "";
    private static string mLastpostUrl = "";
    /// <summary>
    /// Sent as the User-Agent header on every request made through CreateRequest.
    /// </summary>
    private static string mUserAgent = "P8";
    /// <summary>
    /// Filled by init from the license. An empty value makes init run again on the next login.
    /// </summary>
    private static string mDongleNumber = "";
    /// <summary>
    /// Holds whatever calcCheckParameter returned for the latest login post, either the event
    /// handler's answer or the literal "noCheck".
    /// </summary>
    private static string mCheckMD5 = "";
    /// <summary>
    /// Portal session id taken from the PHPSESSID cookie. It is reused by later logins and appended
    /// by updateUrl, and changedLoginData does not clear it.
    /// </summary>
    private static string mPhpSessId = "";
    /// <summary>
    /// Decoded text of the last "result" cookie, or the UnknownError resource when no cookie has
    /// arrived since the last reset. Only the exact string "true" counts as a successful login.
    /// </summary>
    private static string mResult = "";
    private static string mEDPVersion = "";
    /// <summary>
    /// True only after a "result" cookie was actually read, which tells a real server answer apart
    /// from the UnknownError placeholder in mResult.
    /// </summary>
    private static bool mGotResult = false;
    private static bool initialized = false;
    /// <summary>
    /// Clamped to 1..200 by setTimeout. It is used both as the request Timeout and as the wait in
    /// RegisterTimeout.
    /// </summary>
    private static int mTimeoutSeconds = 10;
    /// <summary>
    /// Tri-state outcome: null means not tried, in progress or invalidated by changed settings;
    /// false means failed or no internet; true means the server answered "true".
    /// </summary>
    private static bool? mLoginSuccessful = new bool?();
    /// <summary>
    /// Continuation run with the session id once the asynchronous "getversion" request finishes.
    /// </summary>
    private delegate void ContinueWithSessionID_Delegate(string phpSessId);
    private delegate void SendEndLoginEvent_InternalDelegate(string strresult, string error);
    /// <summary>
    /// Captured on the first beginlogin call. Background callbacks use it to marshal back, and
    /// while it is null neither the end-of-login events nor the session continuation can run.
    /// </summary>
    private static Dispatcher mMainThreadDispatcher = null;
    /// <summary>
    /// Shows the exception's message in an error box with no owner window and the portal error
    /// title.
    /// </summary>
    public static void showException(Exception ex)
    {
      EMessageBox.ShowError((IWin32Window) null, ex.Message, QuariLio.EData.Properties.Resources.DataPortalError);
    }
    /// <summary>
    /// Clamps the value before storing it, so 500 is stored as 200 and 0 or -3 as 1.
    /// </summary>
    public static void setTimeout(int timeoutSeconds)
    {
      if (timeoutSeconds > 200)
      {
        PortalLogin.mTimeoutSeconds = 200;
      }
      else
      {
        if (timeoutSeconds < 1)
          PortalLogin.mTimeoutSeconds = 1;
        else
          PortalLogin.mTimeoutSeconds = timeoutSeconds;
      }
    }
    /// <summary>
    /// Converts the stored seconds to the milliseconds that HttpWebRequest and the thread-pool wait
    /// expect, so the default 10 becomes 10000.
    /// </summary>
    public static int Timeout
    {
      get
      {
        return 1000 * PortalLogin.mTimeoutSeconds;
      }
    }
    /// <summary>
    /// Appends the session id as "&amp;PHPSESSID=…" without checking for a '?', so the URL passed
    /// in must already carry a query string. Without a session id the URL comes back unchanged.
    /// </summary>
    public static string updateUrl(string url)
    {
      if (PortalLogin.mPhpSessId != null && PortalLogin.mPhpSessId.Length > 0)
      {
        url = url + "&PHPSESSID=" + PortalLogin.mPhpSessId;
      }
      return url;
    }
    /// <summary>
    /// Returns the raw server result text. Before any answer it is the UnknownError resource rather
    /// than empty.
    /// </summary>
    public static string getResult()
    {
      return PortalLogin.mResult;
    }
    public static string getSessionId()
    {
      return PortalLogin.mPhpSessId;
    }
    public static bool gotResult()
    {
      return PortalLogin.mGotResult;
    }
    /// <summary>
    /// login settings have changed so that last login setting are not valid anymore
    /// </summary>
    public static void changedLoginData()
    {
      PortalLogin.mLoginSuccessful = new bool?();
      PortalLogin.mLastuserName = "";
      PortalLogin.mLastuserPassword = "";
      PortalLogin.mLastpostUrl   = "";
      PortalLogin.mEDPVersion = "";
    }
    /// <summary>
    /// Posts a blocking login against the given portal URL rather than the configured one. It does
    /// not touch the cached credentials or mLoginSuccessful, so it can test values before they are
    /// saved.
    /// </summary>
    public static bool testLogin(string userName, string userPassword, string portalURL)
    {
      //
      // test whether userName,userPassword is valid userdata for dataportal
      return PortalLogin.postUrlWithLink("user-clientlogin", userName, userPassword, portalURL);
    }
    /// <summary>
    /// Blocking counterpart of beginlogin: it logs in with the stored settings only when they
    /// differ from the last attempt, then returns the URL with the session id appended.
    /// </summary>
    public static string loginAndUpdateUrl(string url)
    {
      //
      // Checks for Internet Connection in case of WorkLan,VPN, Internet etc.
      if (W3InternetConnection.Exists)
      {
        //
        // if login failed before and settings are the same: do not try
        string userName = new EplApi.Base.Settings().GetStringSetting(SettingsPaths.SETTING_USER, 0);
        string userPassword = SettingsPaths.UserPassword;
        string postUrl = DataPortalUtils.GetLoginPortalLink();
        // Unchanged settings reuse the earlier outcome, failed or successful, without another
        // request. Only changedLoginData or different settings lead to a new attempt.
        if (PortalLogin.mLastuserName == userName && PortalLogin.mLastuserPassword == userPassword && PortalLogin.mLastpostUrl   == postUrl)
        {
          // call successful or failed earlier: send result
          return PortalLogin.updateUrl(url);
        }
        PortalLogin.mLoginSuccessful = null;
        // The cache is written before the post. A post that throws still leaves these values set,
        // so the same settings are not retried.
        PortalLogin.mLastuserName = userName;
        PortalLogin.mLastuserPassword = userPassword;
        PortalLogin.mLastpostUrl   = postUrl;
        PortalLogin.mLoginSuccessful = new bool?(PortalLogin.postUrl("user-clientlogin", userName, userPassword));
      }
      else
      {
        // Without an internet connection the login counts as failed, yet the URL is still returned
        // through updateUrl below.
        PortalLogin.mLoginSuccessful = new bool?(false);
      }
      return PortalLogin.updateUrl(url);
    }
    /// <summary>
    /// Starts a non-blocking login and returns true when a request was issued. Completion is
    /// signalled only through the "onDataportalLoginDone" and "onDataportalLoginReturned" events
    /// sent on the UI thread.
    /// </summary>
    public static bool beginlogin()
    {
      // begin async login
      // Should be called from UI thread
      if (!W3InternetConnection.Exists)
      {
        PortalLogin.mLoginSuccessful = new bool?(false);
        return false; // no internet connection
      }
      // The dispatcher of the calling thread is kept for all later callbacks. Calling first from a
      // thread without a message loop would make every later marshalled callback wait on that
      // thread.
      if (PortalLogin.mMainThreadDispatcher == null)
      {
        PortalLogin.mMainThreadDispatcher = Dispatcher.CurrentDispatcher;
      }
      string userName = new EplApi.Base.Settings().GetStringSetting(SettingsPaths.SETTING_USER, 0);
      string userPassword = SettingsPaths.UserPassword;
      string postUrl = DataPortalUtils.GetLoginPortalLink();
      // With cached settings the events fire at once with the portal link, so listeners get an
      // answer even though no request is made and false is returned.
      if (PortalLogin.mLastuserName == userName && PortalLogin.mLastuserPassword == userPassword && PortalLogin.mLastpostUrl   == postUrl)
      {
        // call successful or failed earlier: send result
        PortalLogin.sendEvents(PortalLogin.updateUrl(DataPortalUtils.GetDataPortalLink()));
        return false; // login not started
      }
      PortalLogin.mLoginSuccessful = null;
      PortalLogin.mLastuserName = userName;
      PortalLogin.mLastuserPassword = userPassword;
      PortalLogin.mLastpostUrl   = postUrl;
      // Resetting these before the request means a failure without a "result" cookie leaves the
      // UnknownError placeholder rather than an older answer.
      PortalLogin.mGotResult = false;
      PortalLogin.mResult = QuariLio.EData.Properties.Resources.UnknownError;
      PortalLogin.init();
      EplApplication eplApp = new EplApplication();
      string strVersion = eplApp.Version;
      string lang = DataPortalUtils.GetGuiLanguage();
      string strLopts = PortalLogin.getLoptsParam();
      //
      // 25.11.2011: add current client verison of parts database 
      //             from filesystem to http request parameter
      bool canWriteParameterBack = false;
      // The ldv parameter is prepared once here as a ready "&ldv=…" fragment. It stays empty when
      // the version store reports read-only or no version string is returned.
      string strEDPPartsDBVersion = getPartsDBEDPVersion( out canWriteParameterBack);
      string strEDPPartsDBVersionAndParameter = "";
      if ( canWriteParameterBack && strEDPPartsDBVersion != null)
      {
        strEDPPartsDBVersionAndParameter = string.Format("&ldv={0}", HttpUtility.UrlEncode(strEDPPartsDBVersion));
      }
      // The check string includes the session id, so it can only be computed once the id is known.
      // With an id this happens now; without one it happens inside the continuation below.
      if (PortalLogin.mPhpSessId != null && PortalLogin.mPhpSessId.Length > 0)
      {
        PortalLogin.mCheckMD5 = PortalLogin.calcCheckParameter(strLopts, userName, strVersion);
        PortalLogin.beginPostToUrl(PortalLogin.mPhpSessId, PortalLogin.mCheckMD5, PortalLogin.mDongleNumber, userName, userPassword, "user-clientlogin", postUrl, lang, strVersion, strLopts, strEDPPartsDBVersionAndParameter);
      }
      else
      {
        // This continuation runs on the UI thread after the "getversion" request, stores the new
        // session id and then sends the login post. An empty id is accepted, and the login post
        // then carries no PHPSESSID parameter.
        PortalLogin.postSessionIdAsync(new ContinueWithSessionID_Delegate(delegate( string phpSessionId)
          {
            PortalLogin.mPhpSessId = phpSessionId;
            PortalLogin.mCheckMD5 = PortalLogin.calcCheckParameter(strLopts, userName, strVersion);
            PortalLogin.beginPostToUrl (PortalLogin.mPhpSessId, PortalLogin.mCheckMD5, PortalLogin.mDongleNumber, userName, userPassword, "user-clientlogin",
                                          postUrl, lang, strVersion, strLopts, strEDPPartsDBVersionAndParameter);    
          }), postUrl, lang, strVersion);
      } 
      return true; // login started
    }
    /// <summary>
    /// Reports the stored outcome, but resets it to null first when the user, password or login URL
    /// in settings no longer match the last attempt.
    /// </summary>
    public static bool? loginSuccessful()
    {
      string userName = new EplApi.Base.Settings().GetStringSetting(SettingsPaths.SETTING_USER, 0);
      string userPassword = SettingsPaths.UserPassword;
      string postUrl = DataPortalUtils.GetLoginPortalLink();
      if (PortalLogin.mLastuserName != userName || PortalLogin.mLastuserPassword != userPassword || PortalLogin.mLastpostUrl   != postUrl)
      {
        // settings have changed -> login required 
        PortalLogin.mLoginSuccessful = new bool?();
      }
      return PortalLogin.mLoginSuccessful;
    }
    /// <summary>
    /// Sends the "user-precreate" action with the stored credentials and is true only when the
    /// server's result cookie decodes to exactly "true".
    /// </summary>
    public static bool register()
    {
      string userName = new EplApi.Base.Settings().GetStringSetting(SettingsPaths.SETTING_USER, 0);
      string userPassword = SettingsPaths.UserPassword;
      PortalLogin.postUrl("user-precreate", userName, userPassword);
      return PortalLogin.mResult == "true";
    }
    /// <summary>
    /// Same registration post as register, but it ignores the outcome and returns the URL with any
    /// session id appended.
    /// </summary>
    public static string registerAndUpdateUrl(string url)
    {
      string userName = new EplApi.Base.Settings().GetStringSetting(SettingsPaths.SETTING_USER, 0);
      string userPassword = SettingsPaths.UserPassword;
      PortalLogin.postUrl("user-precreate", userName, userPassword);
      return PortalLogin.updateUrl(url);
    }
    /// <summary>
    /// Reads the dongle number once, or again while it is still empty. Each of the two protect
    /// options the license has is locked as well.
    /// </summary>
    private static void init()
    {
      if (!PortalLogin.initialized || PortalLogin.mDongleNumber == "")
      {
        License license = new License();
        // A constructor never yields null, so this check always passes.
        if (license != null)
        {
          PortalLogin.mDongleNumber = license.DongleNumber;
          if (license.HasOption(LicenseOptions.EPLAN_PROTECT_PRO))
          {
            license.LockOption(LicenseOptions.EPLAN_PROTECT_PRO);
          }
          if (license.HasOption(LicenseOptions.EPLAN_PROTECT_PREMIUM))
          {
            license.LockOption(LicenseOptions.EPLAN_PROTECT_PREMIUM);
          }
        }
        PortalLogin.initialized = true;
      }
    }
    /// <summary>
    /// 25.11.2011: new parameter: read version of parts database 
    /// via EDPUtilityAction
    /// </summary>
    private static string getPartsDBEDPVersion(out bool bCanSet)
    {
      ActionCallingContext ctx = new ActionCallingContext();
      ctx.AddParameter("action", "GetEdpDataVersion");
      var ci = new CommandLineInterpreter();
      ci.Execute("EDPUtilityAction", ctx);
      string s = "";
      ctx.GetParameter("EdpDataVersion", ref s);
      string sRead = "";
      ctx.GetParameter("readonly", ref sRead);
      bCanSet = true;
      if (sRead == "1") //readonly in P8
        bCanSet = false;
      if (string.Equals("true", sRead, StringComparison.OrdinalIgnoreCase)) //readonly in P8
        bCanSet = false;
      return s;
    }
    /// <summary>
    /// Resets mGotResult and mResult so no stale answer survives, then posts only when an internet
    /// connection exists. Without one it shows an error box and returns false.
    /// </summary>
    private static bool postUrlWithLink(string action, string userName, string userPassword, string protalURL)
    {
      // result: mLogin - true / false
      bool login = false;
      PortalLogin.mGotResult = false;
      PortalLogin.mResult = QuariLio.EData.Properties.Resources.UnknownError;
      if (W3InternetConnection.Exists)
      {
        PortalLogin.init();
        login = PortalLogin.postToUrl(userName, userPassword, action, protalURL);
      }
      else
      {
        EMessageBox.ShowError((IWin32Window) null, QuariLio.EData.Properties.Resources.NoInternetConnection, QuariLio.EData.Properties.Resources.DataPortalError);
      }
      return login;
    }
    /// <summary>
    /// Same as postUrlWithLink with the login URL taken from the configured portal link.
    /// </summary>
    private static bool postUrl(string action, string userName, string userPassword)
    {
      string postUrl = DataPortalUtils.GetLoginPortalLink();
      return PortalLogin.postUrlWithLink(action, userName, userPassword, postUrl);
    }
    /// <summary>
    /// Blocking login post. It first gets a session id if none is stored, computes the check string
    /// from it, sends the form and reads the "result" cookie and the body. A WebException is
    /// rethrown as a plain Exception with a localized message.
    /// </summary>
    private static bool postToUrl(string user, string password, string action, string postUrl)
    {
      bool login = false;
      string strVersion = new EplApplication().Version;
      try
      {
        if (W3InternetConnection.Exists)
        {
          if (PortalLogin.mDongleNumber == null || user == null || password == null)
          {
            throw new ArgumentNullException("dongle,user,password");
          }
          string lang = DataPortalUtils.GetGuiLanguage();
          // The session request has to come first because calcCheckParameter below mixes
          // mPhpSessId into the check string.
          if (PortalLogin.mPhpSessId == null || PortalLogin.mPhpSessId.Length == 0)
          {
            login = PortalLogin.postSessionId(postUrl, lang, strVersion);
            if (PortalLogin.mPhpSessId == null || PortalLogin.mPhpSessId.Length == 0)
            {
              return false; // no session id
            }
          }
          string strLopts = PortalLogin.getLoptsParam();
          PortalLogin.mCheckMD5 = PortalLogin.calcCheckParameter(strLopts, user, strVersion);
          //
          // 25.11.2011: add current client verison of parts database 
          //             from filesystem to http request parameter
          bool canWriteParameterBack = false;
          string strEDPPartsDBVersion = getPartsDBEDPVersion(out canWriteParameterBack);
          //
          // 2008-04-08: HTTP 1.1 - end
          HttpWebRequest request = PortalLogin.CreateRequest(postUrl);       
          request.Referer = postUrl;      
          request.Method = "POST";
          request.ContentType = "application/x-www-form-urlencoded";
          // A fresh CookieContainer lets the response's cookies arrive in the Set-Cookie header.
          // The session id is sent as a form field rather than as a cookie.
          request.CookieContainer = new CookieContainer();
          // Field order and names form the server's protocol. The lang value is inserted as it is,
          // while every other value is URL-encoded.
          string strParams = string.Format("dongle={0}&user={1}&password={2}&submit=Login&action={3}&lang={4}&ev={5}&lopts={6}&check={7}", 
                                            HttpUtility.UrlEncode(PortalLogin.mDongleNumber), 
                                            HttpUtility.UrlEncode(user), 
                                            HttpUtility.UrlEncode(password), 
                                            HttpUtility.UrlEncode(action), 
                                            lang, 
                                            HttpUtility.UrlEncode(strVersion),
                                            HttpUtility.UrlEncode(strLopts), 
                                            HttpUtility.UrlEncode(PortalLogin.mCheckMD5));
          strParams = strParams + "&" + Protocol.VersionAsCgiParameter;
          strParams += string.Format("&PHPSESSID={0}", HttpUtility.UrlEncode(PortalLogin.mPhpSessId));
          if (canWriteParameterBack && strEDPPartsDBVersion != null)
          {
            strParams += string.Format("&ldv={0}", HttpUtility.UrlEncode(strEDPPartsDBVersion));
          }
          UTF8Encoding encoding = new UTF8Encoding();
          byte[] byte1 = encoding.GetBytes(strParams);
          // ContentLength must equal the UTF-8 byte count, not the string length, or the request
          // body would not match.
          request.ContentLength = byte1.Length;
          using (Stream stream = request.GetRequestStream())
          {
            stream.Write(byte1, 0, byte1.Length);
            stream.Close();
            using (HttpWebResponse httpWebResponse = (HttpWebResponse) request.GetResponse())
            {             
              //
              // 2008-04-08: New cookie handling - only "result" cookie 
              string resultCookieVal;
              // The cookie value is URL-decoded before comparison, so "true" sent encoded still
              // counts as success.
              if (readCookieValFromHeader(httpWebResponse.Headers["Set-Cookie"], "result", out resultCookieVal))
              {
                PortalLogin.mGotResult = true;
                PortalLogin.mResult = HttpUtility.UrlDecode(resultCookieVal);
                if (PortalLogin.mResult == "true")
                {
                  login = true;
                }
              }
              // read also returned page to get edp version
              using (Stream responseStream = httpWebResponse.GetResponseStream())
              {
                Encoding encoding1 = Encoding.GetEncoding("utf-8");
                StreamReader myStreamReader = new StreamReader(responseStream, encoding1);
                // no result page expected -> but we can get the EDP version of server code
                checkEDPVersion(myStreamReader.ReadToEnd());
                myStreamReader.Close();
                responseStream.Close();
              }
            }
          }
        }
        else
        {
          EMessageBox.ShowError((IWin32Window) null, QuariLio.EData.Properties.Resources.NoInternetConnection, QuariLio.EData.Properties.Resources.DataPortalError);
        }
      }
      catch (WebException exc)
      {
        throw new Exception(string.Format(QuariLio.EData.Properties.Resources.LoginFailedDueToNetworkErrorX, exc.Message), exc);
      }
      return login;
    }
    /// <summary>
    /// Runs on a thread-pool thread once the request stream is ready. It writes the prepared body,
    /// starts the response read and arms the timeout, because HttpWebRequest.Timeout does not cover
    /// asynchronous calls.
    /// </summary>
    private static void GetRequestStreamCallback(IAsyncResult asynchronousResult, byte[] byte1)
    {
      // callback for async write data: 
      // begin get response data
      HttpWebRequest request = (HttpWebRequest) asynchronousResult.AsyncState;
      try
      {
        using (Stream stream  = request.EndGetRequestStream(asynchronousResult))
        {
          stream.Write(byte1, 0, byte1.Length);
          stream.Close();
        }
        IAsyncResult responseResult = request.BeginGetResponse(new AsyncCallback(GetResponseCallback), request);
        PortalLogin.RegisterTimeout(responseResult, request);
      }
      catch (WebException exc)
      {
        // A failure here still raises the end-of-login events, with an empty result and the error
        // message.
        PortalLogin.SendEndLoginEvent("", exc.Message);
      }
    }
    // Callback for getting response date (end login) 
    private static void GetResponseCallback(IAsyncResult asynchronousResult)
    {
      string result = "";
      HttpWebRequest request = (HttpWebRequest)asynchronousResult.AsyncState;
      string emsg = "";
      try
      {
        using (HttpWebResponse httpWebResponse = (HttpWebResponse) request.EndGetResponse(asynchronousResult))
        {
          //
          // 2008-04-08: New cookie handling - only "result" cookie 
          // read truncated cookies
          string resultCookieVal;
          if (readCookieValFromHeader(httpWebResponse.Headers["Set-Cookie"], "result", out resultCookieVal))
          {
            result = HttpUtility.UrlDecode(resultCookieVal);
          }
          // read also returned page to get edp version
          using (Stream stream = httpWebResponse.GetResponseStream())
          {
            Encoding encoding1 = Encoding.GetEncoding("utf-8");
            StreamReader myStreamReader = new StreamReader(stream, encoding1);
            // no result page expected -> but we can get the EDP version of server code
            checkEDPVersion(myStreamReader.ReadToEnd());
            myStreamReader.Close();
            stream.Close();
          }
          httpWebResponse.Close();
        }          
      }
      catch (WebException exc)
      {
        emsg = exc.Message;
      }
      PortalLogin.SendEndLoginEvent(result, emsg);
    }
    /// <summary>
    /// Sends the final handling to the captured UI dispatcher. On the UI thread it runs at once;
    /// elsewhere BeginInvoke queues it and returns without waiting. With no dispatcher captured
    /// nothing happens.
    /// </summary>
    private static void SendEndLoginEvent(string strresult, string error)
    {
      // Sync. call to main (i.e. UI-) Thread
      // all code in SendEndLoginEvent_internal is executed on main (i.e. UI-) Thread
      if (PortalLogin.mMainThreadDispatcher != null)
      {
        if (PortalLogin.mMainThreadDispatcher.CheckAccess())
        {
          // already on UI Thread
          PortalLogin.SendEndLoginEvent_Internal(strresult, error);
        }
        else
        {
          // called from background: possible only if main (i.e. UI-) Thread can process messages
          // other case would be a deadlock!
          PortalLogin.mMainThreadDispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                        new SendEndLoginEvent_InternalDelegate(PortalLogin.SendEndLoginEvent_Internal),
                                                        strresult,
                                                        error);
        }
      }
    }
    // Sync. call to main (i.e. UI-) Thread
    private static void SendEndLoginEvent_Internal(string strresult, string error)
    {
      // Starts as false and becomes true only for the exact result "true". An empty result leaves
      // mResult and mGotResult as beginlogin reset them.
      PortalLogin.mLoginSuccessful = new bool?(false);
      if (strresult.Length > 0)
      {
        PortalLogin.mGotResult = true;
        PortalLogin.mResult = strresult;
        if (PortalLogin.mResult == "true")
        {
          PortalLogin.mLoginSuccessful = new bool?(true);
        }
      }
      bool done = true;
      if (error.Length > 0)
      {
        new BaseException(string.Format(QuariLio.EData.Properties.Resources.LoginFailedDueToNetworkErrorX, error), Quadato.DorvaLix.Base.MessageLevel.Exception).FixMessage();
        done = false;
      }
      string url;
      if (!done)
      {
        string lang = System.Threading.Thread.CurrentThread.CurrentCulture.ToString();
        EplApi.Base.Settings settings = new EplApi.Base.Settings();
        string defaultFileName = settings.GetStringSetting("STATION.QuariLio.EData.DefaultHtm", 0);
        System.IO.FileInfo fi = new System.IO.FileInfo(Assembly.GetExecutingAssembly().Location);
        string retURLString = fi.DirectoryName.ToString() + "\\" + (lang).ToString() + "\\help\\" + defaultFileName;
        if (!System.IO.File.Exists(retURLString))
        {
          retURLString = "about:blank";
        }
        url = retURLString;
      }
      else
      {
        // Without a network error the portal link gets the session id, even when the server
        // refused the login.
        url = PortalLogin.updateUrl(DataPortalUtils.GetDataPortalLink());
      }
      PortalLogin.sendEvents(url);
    }
    /// <summary>
    /// Raises two events in order: first the URL to show, then "1" or "0" for success. A null
    /// outcome is reported as "0".
    /// </summary>
    private static void sendEvents(string url)
    {
      EventParameterString ep = new EventParameterString();
      ep.String = url;
      new EventManager().Send("onDataportalLoginDone", ep);
      EventParameterString ep2 = new EventParameterString();
      ep2.String = ((PortalLogin.mLoginSuccessful == true) ? "1" : "0");
      new EventManager().Send("onDataportalLoginReturned", ep2);
    }
    /// <summary>
    /// Asynchronous form of the login post in postToUrl, taking all values as arguments. The body
    /// is built here and the rest continues in GetRequestStreamCallback on a thread-pool thread.
    /// </summary>
    private static void beginPostToUrl(string phpSessId, string strCheck, string dongle, string user, string password, string action, string postUrl, string lang, string strVersion, string strlOpsParam, string strEDPPartsDBVersionAndParameter)
    {
      try
      {
        // 2008-04-08: HTTP 1.1 - end
        HttpWebRequest request = PortalLogin.CreateRequest(postUrl);      
        request.Referer = postUrl;        
        request.Method = "POST";
        request.ContentType = "application/x-www-form-urlencoded";
        request.CookieContainer = new CookieContainer();
        string strParams = string.Format("dongle={0}&user={1}&password={2}&submit=Login&action={3}&lang={4}&ev={5}&lopts={6}&check={7}", 
                                            HttpUtility.UrlEncode(dongle), 
                                            HttpUtility.UrlEncode(user), 
                                            HttpUtility.UrlEncode(password), 
                                            HttpUtility.UrlEncode(action), 
                                            lang, 
                                            HttpUtility.UrlEncode(strVersion),
                                            HttpUtility.UrlEncode( strlOpsParam), 
                                            HttpUtility.UrlEncode( strCheck));
        strParams = strParams + "&" + Protocol.VersionAsCgiParameter;
        // Unlike postToUrl, an empty session id is left out of the form rather than sent as an
        // empty field.
        if (phpSessId != null && phpSessId.Length > 0)
        {
          strParams += string.Format("&PHPSESSID={0}", HttpUtility.UrlEncode(phpSessId));
        }
        //
        // 25.11.2011: add current client verison of parts database 
        //             from filesystem to http request parameter
        strParams = strParams + strEDPPartsDBVersionAndParameter;
        // 2008-04-08: HTTP 1.1 - end
        UTF8Encoding encoding = new UTF8Encoding();
        byte[] byte1 = encoding.GetBytes(strParams);
        request.ContentLength = byte1.Length;
        // Async. Request from Main or "background" Thread
        request.BeginGetRequestStream(new AsyncCallback(ar => 
        {
          GetRequestStreamCallback(ar, byte1); // if error -> SendEndLoginEvent to send event nevertheless
        }), 
        request);
      }
      catch (WebException exc)
      {
        PortalLogin.SendEndLoginEvent("", exc.Message);
      }
    }

    /// <summary>
    /// 2008-04-08: Prevent EPLAN Pitagaora 1.5 SP0 from making proxy of all requests(!)
    /// </summary>
    public static HttpWebRequest CreateRequest(string url)
    {
      HttpWebRequest oRequest = (HttpWebRequest)WebRequest.Create(url);
      // These two settings live on the ServicePoint, which is shared with other requests to the
      // same host, not only on this request.
      oRequest.ServicePoint.Expect100Continue = false;
      oRequest.ServicePoint.UseNagleAlgorithm = false;
      oRequest.UserAgent = mUserAgent;
      //
      // 2007-12-21: Prevent automatic redirect
      oRequest.AllowAutoRedirect = false;
      oRequest.Timeout = PortalLogin.Timeout; // ms
      return oRequest;
    }

    //2008-04-08
    //HTTP 1.1 - begin
    public static bool readCookieValFromHeader(string strHeader, string strName, out string value)
    {
      value = "";
      bool bFoundHeaderInfo = false;
      if (strName == null)
      {
        return false;
      }
      if (strName.Length == 0)
      {
        return false;
      }
      if (strHeader == null)
      {
        return false;
      }
      if (strHeader.Length == 0)
      {
        return false;
      }
      try
      {
        string strSearch = strName + "=";
        // header ex. : PHPSESSID=m1p0g39c4s236ac3vda7kllbd7; path=/,result=set%20key%3D%3Dclientaccess%3Aaccess%3Dok%3B%20Of

        int idxC = strHeader.IndexOf(strSearch);
        // Only the first occurrence is checked. If it is preceded by anything other than ';' or
        // ',', as in "xresult=", false is returned without searching further.
        if (idxC >= 0)
        {
          // cookie name shoulf be preceeded by ',' or ';' (or be at the start of string)
          if (idxC > 0)
          {
            switch (strHeader[idxC - 1])
            {
              case ';':
              case ',': break;
              default: return false;
            }
          }
          bFoundHeaderInfo = true;
          // Skips the name and the '=', so for "a=1,result=ok;path=/" and name "result" the value
          // starts at the 'o' of "ok".
          int startVal = strName.Length + idxC + 1;
          int semiC = strHeader.IndexOf(";", startVal);
          int comma = strHeader.IndexOf(",", startVal);
          // The value ends at whichever comes first, ';' or ',', or at the end of the header. The
          // example above thus yields "ok".
          if (comma >= 0 && semiC >= 0 && comma < semiC)
          {
            semiC = comma;
          }
          if (semiC < 0)
          {
            value = strHeader.Substring(startVal);
          }
          else
          {
            value = strHeader.Substring(startVal, semiC - startVal );
          }
        }
      }
      catch (Exception)
      {
      }
      return bFoundHeaderInfo;
    }

    /// <summary>
    /// Blocking "getversion" post sent without credentials. It stores the PHPSESSID cookie as the
    /// session id and also reads a "result" cookie, returning true only if that says "true".
    /// </summary>
    private static bool postSessionId(string postUrl, string lang, string strVersion)
    {
      bool login = false;
      try
      {
        string operation = "getversion";
        // 2008-04-08: HTTP 1.1 - begin
        HttpWebRequest request = PortalLogin.CreateRequest(postUrl);      
        request.Referer = postUrl;        
        request.Method = "POST";
        request.ContentType = "application/x-www-form-urlencoded";
        request.CookieContainer = new CookieContainer();
        string strParams = string.Format("action={0}&lang={1}&ev={2}", HttpUtility.UrlEncode(operation), 
                          lang, 
                          HttpUtility.UrlEncode(strVersion));
        strParams = strParams + "&" + Protocol.VersionAsCgiParameter;
        // 2008-04-08: HTTP 1.1 - end
        UTF8Encoding encoding = new UTF8Encoding();
        byte[] byte1 = encoding.GetBytes(strParams);
        request.ContentLength = byte1.Length;
        using (Stream stream = request.GetRequestStream())
        {
          stream.Write(byte1, 0, byte1.Length);
          stream.Close();
          using (HttpWebResponse httpWebResponse = (HttpWebResponse) request.GetResponse())
          {
            //
            // 2008-04-08: New cookie handling - only "result" cookie 
            // read complete set-cookie string, because next readCookieVal will lead to overwrite string
            string strSetCookie = httpWebResponse.Headers["Set-Cookie"];
            // read truncated cookies
            string resultCookieVal;
            if (readCookieValFromHeader(strSetCookie, "PHPSESSID", out resultCookieVal))
            {
              // mPhpSessId is left unchanged when no PHPSESSID cookie comes back, so postToUrl
              // then sees no id and gives up.
              PortalLogin.mPhpSessId = resultCookieVal;
            }
            if (readCookieValFromHeader(strSetCookie, "result", out resultCookieVal))
            {
              PortalLogin.mGotResult = true;
              PortalLogin.mResult = HttpUtility.UrlDecode(resultCookieVal);
              if (PortalLogin.mResult == "true")
              {
                login = true;
              }
            }
            using (Stream responseStream = httpWebResponse.GetResponseStream())
            {
              Encoding encoding1 = Encoding.GetEncoding("utf-8");
              StreamReader myStreamReader = new StreamReader(responseStream, encoding1);
              // no result page expected
              myStreamReader.ReadToEnd();
              myStreamReader.Close();
              responseStream.Close();
            }
          }
        }
      }
      catch (WebException exc)
      {
        throw new Exception(string.Format(QuariLio.EData.Properties.Resources.LoginFailedDueToNetworkErrorX, exc.Message), exc);
      }
      return login;
    }

    /// <summary>
    /// Asynchronous "getversion" post. The session id is not stored here but handed to
    /// continueCallback on the UI thread via GetRequestStreamCallbackForSession and
    /// GetResponseCallbackForSession.
    /// </summary>
    private static void postSessionIdAsync(ContinueWithSessionID_Delegate continueCallback,
                                           string postUrl, string lang, string strVersion)
    {
      byte[] byte1;
      try
      {
        string operation = "getversion";
        // 2008-04-08: HTTP 1.1 - begin
        HttpWebRequest request = PortalLogin.CreateRequest(postUrl);       
        request.Referer = postUrl;        
        request.Method = "POST";
        request.ContentType = "application/x-www-form-urlencoded";
        string strParams = string.Format("action={0}&lang={1}&ev={2}", HttpUtility.UrlEncode(operation), 
                          lang, 
                          HttpUtility.UrlEncode(strVersion) );
        strParams = strParams + "&" + Protocol.VersionAsCgiParameter;
        // 2008-04-08: HTTP 1.1 - begin
        UTF8Encoding encoding = new UTF8Encoding();
        byte1 = encoding.GetBytes(strParams);
        request.ContentLength = byte1.Length;
        request.CookieContainer = new CookieContainer();
        request.BeginGetRequestStream(new AsyncCallback(ar =>   
         { 
            GetRequestStreamCallbackForSession(ar, continueCallback, byte1);
         }),
        request);
      }
      catch (WebException exc)
      {
        // An error raises the end-of-login events directly, so the continuation and the login post
        // never run.
        PortalLogin.SendEndLoginEvent("", exc.Message);
      }
    }
    /// <summary>
    /// Writes the body on a thread-pool thread, then starts the response read with the continuation
    /// captured in the lambda and arms the same timeout as the login path.
    /// </summary>
    private static void GetRequestStreamCallbackForSession(IAsyncResult asynchronousResult, 
                                  ContinueWithSessionID_Delegate continueCallback,
                                  byte[] bytesToSend)
    {
      // callback for async write data: 
      // begin get response data
      HttpWebRequest request = (HttpWebRequest) asynchronousResult.AsyncState;
      try
      {
        using (Stream stream  = request.EndGetRequestStream(asynchronousResult))
        {
          stream.Write(bytesToSend, 0, bytesToSend.Length);
          stream.Close();
        }
        IAsyncResult responseResult = request.BeginGetResponse(new AsyncCallback(ar =>
        {
          GetResponseCallbackForSession(ar, continueCallback);
        }), request);
        PortalLogin.RegisterTimeout(responseResult, request);
      }
      catch (WebException exc)
      {
        PortalLogin.SendEndLoginEvent("", exc.Message);
      }
    }

    /// <summary>
    /// Waits once on the pending response's handle for Timeout milliseconds. When the wait times
    /// out the request is aborted, its callback then gets a WebException from EndGetResponse and
    /// reports it as a login error.
    /// </summary>
    private static void RegisterTimeout(IAsyncResult asyncResult, HttpWebRequest request)
    {
      // abort pending async request after timeout -> EndGetResponse throws WebException
      ThreadPool.RegisterWaitForSingleObject(asyncResult.AsyncWaitHandle,
                                             (state, timedOut) => { if (timedOut) ((HttpWebRequest)state).Abort(); },
                                             request, PortalLogin.Timeout, true);
    }

    /// <summary>
    /// Extracts the session id, or an empty string when no PHPSESSID cookie came back, and then
    /// runs the continuation on the UI dispatcher. A WebException ends the login with the events
    /// instead.
    /// </summary>
    private static void GetResponseCallbackForSession(IAsyncResult asynchronousResult, ContinueWithSessionID_Delegate continueCallback)
    {
      string phpsession = "";
      HttpWebRequest request = (HttpWebRequest)asynchronousResult.AsyncState;
      string emsg = "";
      try
      {
        using (HttpWebResponse httpWebResponse = (HttpWebResponse) request.EndGetResponse(asynchronousResult))
        {
          string strSetCookie = httpWebResponse.Headers["Set-Cookie"];
          // read truncated cookies
          string resultCookieVal;
          if (readCookieValFromHeader(strSetCookie, "PHPSESSID", out resultCookieVal))
          {
            phpsession = resultCookieVal;
          }
          using (Stream stream = httpWebResponse.GetResponseStream())
          {
            Encoding encoding1 = Encoding.GetEncoding("utf-8");
            StreamReader myStreamReader = new StreamReader(stream, encoding1);
            myStreamReader.ReadToEnd();
            myStreamReader.Close();
            stream.Close();
          }
          httpWebResponse.Close();
        }
      }
      catch (WebException exc)
      {
        emsg = exc.Message;
        // no further processing, because PhpSession not set reliably
        PortalLogin.SendEndLoginEvent("", emsg);
        return;
      }
      // beginlogin captures the dispatcher before starting this chain, so the continuation
      // normally runs here. Were the dispatcher null, the login would stop silently with no
      // events.
      if (PortalLogin.mMainThreadDispatcher != null)
      {
        if (PortalLogin.mMainThreadDispatcher.CheckAccess())
        {
          continueCallback(phpsession);
        }
        else
        {
          PortalLogin.mMainThreadDispatcher.BeginInvoke(DispatcherPriority.Normal, new ContinueWithSessionID_Delegate(continueCallback),
                                                        phpsession);
        }
      }
    }

    /// <summary>
    /// Encodes the two protect license options as flags: the first adds 1, the second adds 2.
    /// Neither gives "0", both give "3".
    /// </summary>
    private static string getLoptsParam()
    {
      int lopts = 0;
      License license = new License();
      if (license != null)
      {
        if (license.HasOption(LicenseOptions.EPLAN_PROTECT_PRO))
        {
           ++lopts;
        }
        if (license.HasOption(LicenseOptions.EPLAN_PROTECT_PREMIUM))
        {
           lopts += 2;
        }
      }
      return lopts.ToString();
    }
    /// <summary>
    /// calculate check parameter with given EPLAN extensions
    /// </summary>
    private static string calcCheckParameter(string strlic, string user, string strVersion )
    {
      const string strDiv = "/";
      string strtocalc = 
        strlic + strDiv +
        mDongleNumber + strDiv +
        user + strDiv +
        "EPLAN" + strDiv +
        strVersion + strDiv +
        mPhpSessId + strDiv +
        Protocol.Version + strDiv; 
      const string strCheckFailed = "noCheck";
      string strcheck = strCheckFailed;
      //
      // 2008-05-26: verify with call to EPLAN events
      EventParameterString ep = new EventParameterString();
      ep.String = strtocalc;
      int msgResult = new EventManager().Send("onCheck", ep);
      // Only this specific return code from the event send means a handler supplied the check
      // value; any other code leaves "noCheck" in the string.
      if (msgResult == 4711 /*checkEvent*/)
      {
        strcheck = ep.String;
      }
      return strcheck;
    }

    /// <summary>
    /// Parses a response body as version XML and keeps the version only when parsing succeeds, so a
    /// non-XML body leaves the earlier value in place.
    /// </summary>
    private static void checkEDPVersion(string strXMLResponse)
    {
      XmlVersion info = new XmlVersion(strXMLResponse, true);
      if (info.OK)
      {
        mEDPVersion = info.Version;
      }
    }

    /// <summary>
    /// Returns the server version from the last parsable response, or an empty string before one
    /// arrives or after changedLoginData.
    /// </summary>
    public static string getEDPVersion()
    {
      return mEDPVersion;
    }
  }
}
