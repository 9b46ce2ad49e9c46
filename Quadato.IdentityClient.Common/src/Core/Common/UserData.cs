/*
 * Static helpers for per-user cache data kept beside the authentication data file. Service urls
 * are stored as a JSON dictionary from name to url in ServiceUrls.json, in the folder of
 * Cache.AuthDataCachePath. Reads treat a missing, unreadable or invalid file as empty. Each write
 * re-reads the file, sets one entry and rewrites the whole file. Authentication data is loaded
 * through AuthDataDpapi for the desktop platform client id.
 */
using Quadato.IdentityClient.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace Quadato.IdentityClient.Core.Common
{
    public enum ErrorConectionType
    {
        None
    }

    public class UserData
    {
        /// <summary>
        /// The cached data of the signed in user: its authentication data and the service urls found for it.
        /// </summary>
        public static class UserClientAuthData
        {
            private static string ServiceUrlCachePath => Path.Combine(Path.GetDirectoryName(Cache.AuthDataCachePath), "ServiceUrls.json");

            public static string GetServiceUrlFromCache(string name)
            {
                // An unknown name, or an unreadable file, gives an empty string, never null.
                return ReadServiceUrls().TryGetValue(name, out string url) ? url : string.Empty;
            }

            public static void SetServiceUrlInCache(string name, string url)
            {
                var urls = ReadServiceUrls();
                urls[name] = url;
                // The folder is created first so that the very first write succeeds.
                Directory.CreateDirectory(Path.GetDirectoryName(ServiceUrlCachePath));
                File.WriteAllText(ServiceUrlCachePath, JsonConvert.SerializeObject(urls));
            }

            public static AuthenticationData GetAuthenticationData()
            {
                AuthDataDpapi.Load(ClientIds.DesktopPlatform, out AuthenticationData data);
                return data;
            }

            private static Dictionary<string, string> ReadServiceUrls()
            {
                try
                {
                    // The ?? covers a file whose JSON text is null, for which DeserializeObject
                    // returns null.
                    return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(ServiceUrlCachePath)) ?? new Dictionary<string, string>();
                }
                catch (Exception)
                {
                    return new Dictionary<string, string>();
                }
            }
        }
    }
}
