/*
 * Holds an access and refresh token pair in snake_case fields, as used in JSON token responses.
 * Both start empty rather than null.
 */
using Quadato.IdentityClient.Common;
using Quadato.IdentityClient.Core.Common;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Web;
using Newtonsoft.Json;

namespace Quadato.IdentityClient.Management
{
    internal class TokenInfo
    {
        public string access_token = string.Empty;
        public string refresh_token = string.Empty;
    }
}
