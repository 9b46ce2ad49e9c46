/*
 * Keeps the signed-in user's tokens and the set of registered client ids, all under one lock.
 * InitTokenManagement stores the tokens, the identity service url and the scopes and registers the
 * main client id; ExitTokenManagement clears all of it. GetAccessToken returns the stored tokens
 * for the main client id. For any other registered id it posts a refresh-token grant to
 * connect/token of the identity service, using a snapshot of the stored values taken under the
 * lock. Unregistered ids and a missing sign-in are rejected before any request is made.
 */
using Quadato.IdentityClient.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace Quadato.IdentityClient.Management
{
    /// <summary>
    /// Gives the access tokens of the registered client ids: the one of the sign-in for the main client id,
    /// a token from the identity service's token endpoint (refresh token grant) for the others.
    /// </summary>
    public class TokenManagement : ITokenManagment
    {
        /// <summary>
        /// Guards every field below; GetAccessToken releases it before its HTTP request, so other
        /// calls are not blocked while the request runs.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// A set, so registering the same id twice has no further effect.
        /// </summary>
        private readonly HashSet<string> _clientIds = new HashSet<string>();
        private string _mainClientId = string.Empty;
        private string _accessToken = string.Empty;
        private string _refreshToken = string.Empty;
        private string _identityServiceUrl = string.Empty;
        private string _scopes = string.Empty;

        public IdentityClientResponse InitTokenManagement(string strMainClientId, string strAccessToken, string strRefreshToken, string strIdentityServiceUrl, string strLocale, string strScopes = null)
        {
            lock (_lock)
            {
                _mainClientId = strMainClientId;
                _accessToken = strAccessToken;
                _refreshToken = strRefreshToken;
                _identityServiceUrl = strIdentityServiceUrl;
                _scopes = strScopes;
                // Not cleared here, so after a second InitTokenManagement with another main id,
                // the earlier one stays registered as an ordinary id.
                _clientIds.Add(strMainClientId);
            }
            return new IdentityClientResponse { StatusCode = IdentityStatusCode.Success };
        }

        public IdentityClientResponse ExitTokenManagement()
        {
            lock (_lock)
            {
                _clientIds.Clear();
                _mainClientId = _accessToken = _refreshToken = _identityServiceUrl = _scopes = string.Empty;
            }
            return new IdentityClientResponse { StatusCode = IdentityStatusCode.Success };
        }

        public IdentityClientResponse RegisterClientId(string clientId)
        {
            // Null, empty and whitespace ids are rejected before the lock is taken.
            if (string.IsNullOrWhiteSpace(clientId))
            {
                return new IdentityClientResponse { StatusCode = IdentityStatusCode.ClientIdNotRegistered, Error = "Client id is empty." };
            }
            lock (_lock)
            {
                _clientIds.Add(clientId);
            }
            return new IdentityClientResponse { StatusCode = IdentityStatusCode.Success };
        }

        public IdentityClientResponse GetAccessToken(string clientId)
        {
            string accessToken, refreshToken, url, scopes;
            lock (_lock)
            {
                // The checks run in this order: registration, then sign-in, then main id. For
                // example, an unregistered id while nobody is signed in gets
                // ClientIdNotRegistered, not AuthDataEmpty.
                if (clientId == null || !_clientIds.Contains(clientId))
                {
                    return new IdentityClientResponse { StatusCode = IdentityStatusCode.ClientIdNotRegistered, Error = "Client id not registered: " + clientId };
                }
                if (string.IsNullOrWhiteSpace(_accessToken))
                {
                    return new IdentityClientResponse { StatusCode = IdentityStatusCode.AuthDataEmpty, Error = "No user signed in." };
                }
                if (clientId == _mainClientId)
                {
                    // No request is made; the stored tokens are returned as they are.
                    return new IdentityClientResponse { StatusCode = IdentityStatusCode.Success, AccessToken = _accessToken, RefreshToken = _refreshToken };
                }
                // A snapshot, so that a concurrent ExitTokenManagement clearing the fields cannot
                // change the values used by the request below.
                accessToken = _accessToken; refreshToken = _refreshToken; url = _identityServiceUrl; scopes = _scopes;
            }

            // Stays TokenManagementError unless a non-empty access token comes back.
            var response = new IdentityClientResponse { StatusCode = IdentityStatusCode.TokenManagementError };
            try
            {
                var httpClient = EHttpClient.GetHttpClient(url.EndsWith("/") ? url : url + "/");
                // The form fields of an OAuth 2.0 refresh token grant; scope is added only when
                // stored scopes are not blank.
                var form = new Dictionary<string, string> { { "grant_type", "refresh_token" }, { "client_id", clientId }, { "refresh_token", refreshToken } };
                if (!string.IsNullOrWhiteSpace(scopes))
                {
                    form["scope"] = scopes;
                }
                // Result blocks until the response arrives; a failed request surfaces as an
                // exception that the catch below turns into an error text.
                using (var httpResponse = httpClient.PostAsync("connect/token", new FormUrlEncodedContent(form)).Result)
                {
                    response.Error = Utility.CheckResponse(httpResponse).Result;
                    if (httpResponse.IsSuccessStatusCode)
                    {
                        var tokenInfo = JsonConvert.DeserializeObject<TokenInfo>(httpResponse.Content.ReadAsStringAsync().Result);
                        // A successful status whose body has no access token leaves the status at
                        // TokenManagementError.
                        if (!string.IsNullOrWhiteSpace(tokenInfo?.access_token))
                        {
                            response.AccessToken = tokenInfo.access_token;
                            response.RefreshToken = tokenInfo.refresh_token;
                            response.StatusCode = IdentityStatusCode.Success;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The inner exception's message is appended, since with Result the outer exception
                // is an AggregateException.
                response.Error = ex.Message + " " + Utility.GetInnerExeptionMessage(ex);
            }
            return response;
        }
    }
}
