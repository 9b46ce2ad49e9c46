/*
 * Declares token management: initialise from existing access and refresh tokens, register client
 * IDs, fetch an access token per client ID, and exit.
 */
namespace Quadato.IdentityClient.Management
{
	/// <summary>
	/// ITokenManagment Interface
	/// </summary>
	public interface ITokenManagment
	{
		IdentityClientResponse InitTokenManagement(string strMainClientId, string strAccessToken, string strRefreshToken, string strIdentityServiceUrl, string strLocale, string strScopes = null);
		IdentityClientResponse ExitTokenManagement();
        IdentityClientResponse RegisterClientId(string clientId);

        IdentityClientResponse GetAccessToken(string clientId);
	}
}
