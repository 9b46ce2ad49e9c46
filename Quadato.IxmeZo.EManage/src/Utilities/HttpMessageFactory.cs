/*
 * Builds an HTTP request whose Authorization header is the given access token. A null method or an
 * empty token raises ArgumentException.
 */
using System;
using System.Net.Http;

namespace Quadato.IxmeZo.EManage.Utilities
{
    public static class HttpMessageFactory
    {
        public static HttpRequestMessage GenerateAuthorizedMessage(HttpMethod method, string accessToken, string requestUri)
        {
            if (method == null)
                throw new ArgumentException("No method passed.", nameof(method));
            if (string.IsNullOrEmpty(accessToken))
                throw new ArgumentException("No access-token set.", nameof(accessToken));

            // The token is used verbatim, so any scheme prefix must already be part of the string.
            return new HttpRequestMessage(method, requestUri) { Headers = { { "Authorization", accessToken } } };
        }
    }
}
