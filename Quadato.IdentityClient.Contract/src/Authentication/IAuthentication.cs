/*
 * Declares the authentication contract: initialise with a main client ID, application mode and
 * locale, set a proxy, sign in and out, read the user profile, and get an HttpClient for a client
 * ID.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace Quadato.IdentityClient.Authentication
{
	/// <summary>
	/// IAuthentication Interface
	/// </summary>
	public interface IAuthentication
	{
		IdentityClientResponse InitIdentityClient(string strMainClientId, ApplicationMode mode, string strLocale, string strScopes = null);
		IdentityClientResponse ExitAuthentication();
        IdentityClientResponse SetProxy(EProxySettings proxySettings);

        Task<AuthenticationData> Signin();
        Task<IdentityClientResponse> Signout();
        Task<IdentityClientResponse> GetUserProfile();

        /// <summary>
        /// The HttpClient is passed by ref so an implementation can assign the caller's variable,
        /// while the return value carries the status.
        /// </summary>
        IdentityClientResponse GetHttpClient(string strClientId, string url, ref HttpClient httpClient);
	}
}
