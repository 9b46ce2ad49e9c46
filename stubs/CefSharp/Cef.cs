// CefSharp stand-in (not the real library): process-wide start/stop, settings and an in-memory cookie store.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CefSharp.ModelBinding;

namespace CefSharp
{
    public static class Cef
    {
        private static CookieManager s_cookieManager = new CookieManager();

        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Tasks started from this factory run on the default scheduler, that is the thread pool,
        /// not on the CEF UI thread as in CefSharp.
        /// </summary>
        public static TaskFactory UIThreadTaskFactory { get; } = new TaskFactory();

        public static bool Initialize(CefSettings settings)
        {
            // The settings are ignored. A second call only returns false here, and a call after
            // Shutdown succeeds again. CefSharp throws on a second call and cannot be initialized
            // again in the same process.
            if (IsInitialized)
                return false;
            IsInitialized = true;
            return true;
        }

        public static void Shutdown()
        {
            IsInitialized = false;
        }

        public static ICookieManager GetGlobalCookieManager()
        {
            return s_cookieManager;
        }
    }

    public static class CefSharpSettings
    {
        public static bool WcfEnabled { get; set; }
        public static bool SubprocessExitIfParentProcessClosed { get; set; }
    }

    public enum LogSeverity { Default = 0, Verbose = 1, Info = 2, Warning = 3, Error = 4, Fatal = 5, Disable = 99 }

    public class CommandLineArgDictionary : Dictionary<string, string>
    {
        public void Add(string name)
        {
            Add(name, "1");
        }
    }

    public class CefSettings
    {
        public string LocalesDirPath { get; set; }
        public string Locale { get; set; }
        public string CachePath { get; set; }
        public CommandLineArgDictionary CefCommandLineArgs { get; } = new CommandLineArgDictionary();
        public int RemoteDebuggingPort { get; set; }
        public bool PersistUserPreferences { get; set; }
        public bool PersistSessionCookies { get; set; }
        public string LogFile { get; set; }
        public LogSeverity LogSeverity { get; set; }
    }

    public class BindingOptions
    {
        public IMethodInterceptor MethodInterceptor { get; set; }
    }

    public class Cookie
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Domain { get; set; }
        public string Path { get; set; }
        public bool Secure { get; set; }
        public bool HttpOnly { get; set; }
        public DateTime? Expires { get; set; }
        public CefSharp.Enums.CookieSameSite SameSite { get; set; }
    }

    public interface ICookieVisitor : IDisposable
    {
        bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie);
    }

    public interface ICookieManager
    {
        bool SetCookie(string url, Cookie cookie);
        bool VisitAllCookies(ICookieVisitor visitor);
        Task<List<Cookie>> VisitAllCookiesAsync();
        bool DeleteCookies(string url = null, string name = null);
        Task<int> DeleteCookiesAsync(string url = null, string name = null);
    }

    /// <summary>Cookies kept in memory; a cookie without domain belongs to the host of the URL it was set for.</summary>
    public class CookieManager : ICookieManager
    {
        private readonly List<Cookie> m_cookies = new List<Cookie>();

        public bool SetCookie(string url, Cookie cookie)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || string.IsNullOrEmpty(cookie?.Name))
                return false;
            cookie.Domain = string.IsNullOrEmpty(cookie.Domain) ? uri.Host : cookie.Domain;
            cookie.Path = string.IsNullOrEmpty(cookie.Path) ? "/" : cookie.Path;
            lock (m_cookies)
            {
                m_cookies.RemoveAll(c => c.Name == cookie.Name && c.Domain == cookie.Domain && c.Path == cookie.Path);
                m_cookies.Add(cookie);
            }
            return true;
        }

        public bool VisitAllCookies(ICookieVisitor visitor)
        {
            List<Cookie> all;
            lock (m_cookies)
                all = m_cookies.ToList();
            using (visitor)
            {
                for (int i = 0; i < all.Count; i++)
                {
                    bool delete = false;
                    bool more = visitor.Visit(all[i], i, all.Count, ref delete);
                    if (delete)
                        lock (m_cookies) m_cookies.Remove(all[i]);
                    if (!more)
                        break;
                }
            }
            return true;
        }

        public Task<List<Cookie>> VisitAllCookiesAsync()
        {
            lock (m_cookies)
                return Task.FromResult(m_cookies.ToList());
        }

        /// <summary>Deletes the cookies the URL's host sees (all when no URL), only those named when a name is given.</summary>
        public bool DeleteCookies(string url = null, string name = null)
        {
            return DeleteCookiesAsync(url, name).Result >= 0;
        }

        public Task<int> DeleteCookiesAsync(string url = null, string name = null)
        {
            string host = string.IsNullOrEmpty(url) ? null : new Uri(url).Host;
            lock (m_cookies)
                return Task.FromResult(m_cookies.RemoveAll(c =>
                    (host == null || host == c.Domain.TrimStart('.') || host.EndsWith("." + c.Domain.TrimStart('.')))
                    && (string.IsNullOrEmpty(name) || c.Name == name)));
        }
    }
}

namespace CefSharp.Enums
{
    public enum CookieSameSite { Unspecified = 0, NoRestriction = 1, LaxMode = 2, StrictMode = 3 }
}

namespace CefSharp.ModelBinding
{
    public interface IMethodInterceptor
    {
        object Intercept(Func<object[], object> method, object[] parameters, string methodName);
    }
}
