/*
 * Declares the contract of an identity client: setup with a main client id, mode, locale and
 * optional scopes, proxy settings, asynchronous sign-in, sign-out and profile calls, and token and
 * HTTP client lookups by client id.
 */
using Quadato.IdentityClient.Authentication;
using System.Net.Http;
using System.Threading.Tasks;

namespace Quadato.IdentityClient.Authentification
{
    public interface IEIdentityClient
    {
        IdentityClientResponse InitIdentityClient(string strMainClientId, ApplicationMode mode, string strLocale, string strScopes = null);
        IdentityClientResponse Exit();
        IdentityClientResponse SetProxy(EProxySettings proxySettings);
        Task<AuthenticationData> Signin();
        Task<IdentityClientResponse> Signout();
        Task<IdentityClientResponse> GetUserProfile();
        IdentityClientResponse RegisterClientId(string strClientId);
        IdentityClientResponse GetAccessToken(string strClientId);
        /// <summary>
        /// Because the HttpClient is passed by ref, an implementation can replace the caller's
        /// instance, while the returned response reports the outcome.
        /// </summary>
        IdentityClientResponse GetHttpClient(string strClientId, string url, ref HttpClient httpClient);
    }
}
