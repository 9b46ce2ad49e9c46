/*
 * Validates a personal access token by sending it as a bearer token to a check URL, which a user
 * setting can replace, and treating any 2xx status as success. Non-success statuses and exceptions
 * are reported as error messages and yield false.
 */
using System;
using Quadato.DorvaLix.Base;
using Eplan.ECBridge;
using System.Net;
using System.Net.Cache;

namespace Quadato.IxmeZo.EC
{
    class PatCheck
    {
        public static bool CheckPat(String pat)
        {
            try
            {
                HttpWebRequest httpWebRequest = System.Net.WebRequest.Create(GetUrl()) as HttpWebRequest;
                if (httpWebRequest == null)
                {
                    return false;
                }
            
                // Caching is disabled so every check reaches the server.
                httpWebRequest.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                httpWebRequest.Proxy = Quadato.DorvaLix.Base.Internal.ProxyService.GetDefaultProxy();
            
                httpWebRequest.Timeout = 10 * 1000; //Timeout after 10 seconds
                httpWebRequest.Headers[HttpRequestHeader.Authorization] = "Bearer " + pat;
            
                using var response = GetWebResponse(httpWebRequest) as HttpWebResponse;
                if (response == null)
                {
                    return false;
                }
                // HttpStatusCode.OK is 200 and Ambiguous is 300, so the accepted range is 200 to
                // 299.
                if (response.StatusCode >= HttpStatusCode.OK && response.StatusCode < HttpStatusCode.Ambiguous)
                {
                    return true;
                }
                new BaseException(XEcResstringProvider.GetPatErrorMessage((int)response.StatusCode), MessageLevel.Error).FixMessage();
                return false;
            }
            catch (Exception ex)
            {
                new BaseException(ex.Message, MessageLevel.Error).FixMessage();
                return false;
            }
        }

        /// <summary>
        /// HTTP error statuses arrive as a WebException; returning its attached response lets the
        /// caller report the status code, while a failure with no response yields null.
        /// </summary>
        private static WebResponse GetWebResponse(WebRequest oWebRequest)
        {
            try
            {
                return oWebRequest.GetResponse();
            }
            catch (WebException e)
            {
                return e.Response;
            }
        }

        private static String GetUrl()
        {
            String url = "https://pat-check.example/api/checkPAT";

            Settings settings = new Settings();
            // A stored user setting takes precedence over the built-in default URL.
            if (settings.ExistSetting("USER.Eplan@IxmeZo@EC.PATCheckURL"))
            {
                url = settings.GetStringSetting("USER.Eplan@IxmeZo@EC.PATCheckURL", 0);
            }

            return url;
        }
    }
}
