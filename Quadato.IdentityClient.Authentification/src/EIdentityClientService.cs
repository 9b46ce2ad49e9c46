/*
 * Process-wide wrapper around EIdentityClient.Instance that remembers the outcome of the last
 * successful sign-in or sign-out. Signin and Signout block on the forwarded tasks and update
 * Authenticated, Signedout and the stored AuthenticationData only on success, so a failed call
 * keeps the previous state. GetIdentityClientCookies answers from that stored data. Before any
 * successful call both flags are false. Initialization and token requests pass straight through.
 */
using Quadato.IdentityClient.Authentification;
using System;

namespace Quadato.IdentityClient
{
    /// <summary>
    /// Identity client of the add-ins: keeps the sign-in state of EIdentityClient for the process.
    /// </summary>
    public class EIdentityClientService
    {
        public static Lazy<EIdentityClientService> Instance { get; } = new Lazy<EIdentityClientService>(() => new EIdentityClientService());

        private AuthenticationData _authenticationData;

        public bool Authenticated { get; private set; }
        public bool Signedout { get; private set; }

        public IdentityClientResponse InitIdentityClient(string strMainClientId, ApplicationMode mode, string strLocale, string strScopes = null)
        {
            return EIdentityClient.Instance.InitIdentityClient(strMainClientId, mode, strLocale, strScopes);
        }

        public AuthenticationData Signin()
        {
            // Result blocks the calling thread until the sign-in completes; a faulted task
            // surfaces here as an AggregateException.
            AuthenticationData response = EIdentityClient.Instance.Signin().Result;
            if (response.IsSuccess)
            {
                _authenticationData = response;
                Authenticated = true;
                Signedout = false;
            }
            return response;
        }

        public IdentityClientResponse Signout()
        {
            IdentityClientResponse response = EIdentityClient.Instance.Signout().Result;
            if (response.IsSuccess)
            {
                _authenticationData = null;
                Authenticated = false;
                Signedout = true;
            }
            return response;
        }

        /// <summary>
        /// The cookies of the signed in user (JSON list of System.Net.Cookie) and the url of the identity server.
        /// </summary>
        public bool GetIdentityClientCookies(ref string cookiesJson, ref string identityServerUrl)
        {
            // Copied to a local so that a concurrent Signout setting the field to null cannot
            // change it between the check and the reads below.
            AuthenticationData data = _authenticationData;
            if (data == null || string.IsNullOrWhiteSpace(data.Cookies))
            {
                // Both ref arguments are left unchanged when false is returned, including when the
                // cookies are empty or whitespace.
                return false;
            }
            cookiesJson = data.Cookies;
            identityServerUrl = data.IdentityServiceUrl;
            return true;
        }

        public IdentityClientResponse RegisterClientId(string clientId)
        {
            return EIdentityClient.Instance.RegisterClientId(clientId);
        }

        public IdentityClientResponse GetAccessToken(string clientId)
        {
            return EIdentityClient.Instance.GetAccessToken(clientId);
        }
    }
}
