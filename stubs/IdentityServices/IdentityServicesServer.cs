// Local replacement of the outside services the identity client calls, on 127.0.0.1: the configuration
// service (check_availability, /api/{version}/ServiceEndPoints), the management service (user information
// and organization of a user it holds) and the identity service's token endpoint (refresh token grant for
// a user it holds). It answers from the users added to Users.
using LocalHttpServer;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace IdentityServices
{
    /// <summary>
    /// Serve writes each answer as JSON with the status that Answer picks from the path segments,
    /// and Answer holds a lock on Users while it matches. Management calls need a Bearer header,
    /// and an unmatched management path without one gives 401, while everything else unmatched
    /// gives 404. Users are found by subject and organization, by organization alone, or by refresh
    /// token, and a token grant returns a fresh random access token together with the user's
    /// unchanged refresh token.
    /// </summary>
    public class IdentityServicesServer : LocalServer
    {
        public class User
        {
            public string Sub { get; set; }
            public string OrganizationId { get; set; }
            public string DisplayName { get; set; }
            public string Email { get; set; }
            public string CompanyName { get; set; }
            public string RefreshToken { get; set; }
        }

        public List<User> Users { get; } = new List<User>();
        public string ApiVersion { get; set; } = "v1";
        public string ConfigurationServiceUrl => BaseUrl + "configuration/";
        public string ManagementServiceUrl => BaseUrl + "management/";
        public string IdentityServiceUrl => BaseUrl + "identity/";

        protected override void Serve(HttpListenerContext context)
        {
            var (status, body) = Answer(context.Request);
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private (int, string) Answer(HttpListenerRequest request)
        {
            string[] parts = request.Url.AbsolutePath.Trim('/').Split('/');
            bool bearer = (request.Headers["Authorization"] ?? string.Empty).StartsWith("Bearer ");
            lock (Users)
            {
                if (parts.Length == 2 && parts[0] == "configuration" && parts[1] == "check_availability")
                {
                    return (200, "{}");
                }
                if (parts.Length == 3 && parts[0] == "api" && parts[2] == "ServiceEndPoints")
                {
                    if (parts[1] != ApiVersion)
                    {
                        return (400, "{\"errors\":[\"unknown version\"]}");
                    }
                    string name = request.QueryString["name"];
                    return (200, name != "QUADATO-Management-Service" ? "[]" :
                        JsonConvert.SerializeObject(new[] { new { name, environment = request.QueryString["environment"] ?? string.Empty, version = ApiVersion, url = ManagementServiceUrl } }));
                }
                if (parts.Length == 6 && parts[0] == "management" && parts[2] == "users" && parts[5] == "information" && bearer)
                {
                    User user = Users.FirstOrDefault(u => u.Sub == parts[3] && u.OrganizationId == parts[4]);
                    return user == null ? (404, "{}") : (200, JsonConvert.SerializeObject(new { subject = user.Sub, displayName = user.DisplayName, email = user.Email }));
                }
                if (parts.Length == 4 && parts[0] == "management" && parts[2] == "organizations" && bearer)
                {
                    User user = Users.FirstOrDefault(u => u.OrganizationId == parts[3]);
                    return user == null ? (404, "{}") : (200, JsonConvert.SerializeObject(new { organizationId = user.OrganizationId, companyName = user.CompanyName }));
                }
                if (parts.Length == 3 && parts[0] == "identity" && parts[1] == "connect" && parts[2] == "token" && request.HttpMethod == "POST")
                {
                    var form = System.Web.HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());
                    User user = Users.FirstOrDefault(u => form["grant_type"] == "refresh_token" && u.RefreshToken == form["refresh_token"]);
                    return user == null ? (400, "{\"error\":\"invalid_grant\"}") :
                        (200, JsonConvert.SerializeObject(new { access_token = Guid.NewGuid().ToString("N"), refresh_token = user.RefreshToken, client_id = form["client_id"] }));
                }
            }
            return (bearer || parts[0] != "management" ? 404 : 401, "{}");
        }
    }
}
