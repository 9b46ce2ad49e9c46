// Stand-in for the browser sign-in engine (CEF/WebView2 sign-in pages of the identity service), which
// cannot be had here. Signin takes the sign-in record it is given (the JSON of an AuthenticationData in
// the environment variable EIC_SIGNIN_DATA), else keeps the cached sign-in, and stores it through
// 029's AuthDataDpapi; Signout deletes the cache file; GetAuthData answers the cache.
using Quadato.IdentityClient.Common;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Quadato.IdentityClient.Core
{
    public class EAuthorization
    {
        private static readonly EAuthorization _instance = new EAuthorization();

        public static EAuthorization GetInstance()
        {
            return _instance;
        }

        public Dispatcher AppDispatcher { get; set; }

        public IdentityResponse InitCef(EplAuthOptions options)
        {
            return new IdentityResponse();
        }

        public IdentityResponse InitWebView2Environment(EplAuthOptions options)
        {
            return new IdentityResponse();
        }

        public void DeinitCef()
        {
        }

        public IdentityResponse Init(IntPtr hwnd, EplAuthOptions options)
        {
            return new IdentityResponse();
        }

        public Task<IdentityResponse> Signin(IntPtr hwnd, string clientId, ApplicationMode mode)
        {
            AuthenticationData data;
            string given = Environment.GetEnvironmentVariable("EIC_SIGNIN_DATA");
            if (!string.IsNullOrWhiteSpace(given))
            {
                data = JsonConvert.DeserializeObject<AuthenticationData>(given);
                data.AuthenticationTime = DateTimeOffset.Now;
            }
            else
            {
                AuthDataDpapi.Load(clientId, out data);
            }

            if (!data.IsSuccess || string.IsNullOrWhiteSpace(data.IdentityToken))
            {
                return Task.FromResult(new IdentityResponse { StatusCode = IdentityStatusCode.SignInRequired, Message = "No sign-in data given." });
            }
            data.ClientId = clientId;
            AuthDataDpapi.Store(clientId, data);
            return Task.FromResult(new IdentityResponse());
        }

        public Task<IdentityResponse> Signout(IntPtr hwnd, string clientId, ApplicationMode mode)
        {
            File.Delete(Cache.AuthDataCachePath);
            return Task.FromResult(new IdentityResponse());
        }

        public Task<IdentityResponse> GetAuthData(IntPtr hwnd, string clientId, ApplicationMode mode)
        {
            AuthDataDpapi.Load(clientId, out AuthenticationData data);
            return Task.FromResult(new IdentityResponse { StatusCode = data.StatusCode, Message = data.Error });
        }

        public IdentityResponse DeleteBrowserCookies(IntPtr hwnd)
        {
            return new IdentityResponse();
        }

        public void Exit(IntPtr hwnd, string clientId, IdentityResponse response)
        {
        }
    }
}
