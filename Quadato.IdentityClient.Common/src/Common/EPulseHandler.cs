/*
 * Fills an authenticated session's display name, email and organization name by calling the
 * management service's REST endpoints with the session's bearer token. Before any call, a service
 * URL is resolved in a chain: the in-memory StateCache.ServiceUrlDic, then the configuration
 * service, then the URL persisted through UserClientAuthData. Resolution through the configuration
 * service first probes base URLs for availability, falling back to a cached and then a fallback
 * configuration URL, and picks a supported API version before querying the endpoint list. Each
 * outgoing request sets StateCache.Host to the host being called. GetUserOrganizationInfo drives
 * this: user info first, organization info only when user info succeeded.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Quadato.IdentityClient.Core.Common;
using Quadato.IdentityClient.Core.Plugin;
using Quadato.IdentityClient.Core.Plugin.Enum;
using Quadato.IdentityClient.Core.PluginUI;
using Quadato.IdentityClient.Core.Common.Services;
using log4net;
using log4net.Util;
using IdentityModel.Client;
using Quadato.IdentityClient.ConfigService.Types.API.v1;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Reflection;
using Newtonsoft.Json.Linq;
using static Quadato.IdentityClient.Core.Common.StateCache;
using static Quadato.IdentityClient.Core.Common.UserData;
using static Quadato.IdentityClient.Core.Common.Constants.Constants;
using Quadato.IdentityClient.ConfigService.Types.API.v1.Helpers;
using Quadato.IdentityClient.Common.Helpers;

namespace Quadato.IdentityClient.Common
{
    public class EPulseHandler
    {
        /// <summary>
        /// The result carries authData with DisplayName, Email and OrganizationName written onto
        /// it; bSuccess reports whether both lookups succeeded, and strMessage holds the failing
        /// lookup's message.
        /// </summary>
        public static async Task<(bool bSuccess, string strMessage, AuthenticationData authData)> GetUserOrganizationInfo(string clientId, AuthenticationData data)
        {
            var bSuccess = true;
            var strMessage = string.Empty;

            var authData = data;

            try
            {
                var getUserOrgInfTask = GetUserInfo(authData);

                var (userInfo, bUserInfoSuccess, strGetUserMessage) = await getUserOrgInfTask;

                // GetUserInfo reports success only when a non-blank Email came back, so the
                // organization request is made only in that case.
                if (bUserInfoSuccess)
                {

                    authData.DisplayName = userInfo.DisplayName;
                    authData.Email = userInfo.Email;

                    var (organization, bOrgSuccess, strGetOrgMessage) = await GetOrganizationInfo(authData);
                    if (bOrgSuccess)
                    {
                        authData.OrganizationName = organization.CompanyName;
                    }
                    else
                    {
                        // DisplayName and Email copied above stay set on authData even though the
                        // organization step failed.
                        bSuccess = false;
                        strMessage = strGetOrgMessage;
                    }
                }
                else
                {
                    bSuccess = false;
                    strMessage = strGetUserMessage;
                }
            }
            catch (Exception ex)
            {
                // On this path bSuccess stays true and strMessage empty; the failure is visible
                // only through authData.Error and StatusCode ConnectionFailed, so callers need to
                // check both.
                authData.Error = ex.Message;
                authData.StatusCode = IdentityStatusCode.ConnectionFailed;                
            }

            return (bSuccess, strMessage, authData);
        }


        /// <summary>
        /// Shape of one entry in the configuration service's ServiceEndPoints JSON array; only url
        /// is read.
        /// </summary>
        private class ConfigResponse
        {
            public string name { get; set; }
            public string environment { get; set; }
            public string version { get; set; }
            public string url { get; set; }
        }


        /// <summary>
        /// Returns (isError, serviceUrl, error): the first element is true unless a well-formed
        /// absolute URL was found and stored in StateCache.ServiceUrlDic. The availability check
        /// runs before version negotiation because it may replace the client, its base URL and the
        /// environment used in the query.
        /// </summary>
        public static async Task<(bool, string, string)> GetEpulseServiceUrlFromConfigService(string serviceName)
        {
            string serviceUrl = string.Empty;
            string strError = string.Empty;
            bool isError = true;
            try
            {
                var configuration = AppConfiguration.GetConfiguration(useSecretsFile: false);

                var client = InitializeHttpClient(configuration);

                //check if base url is available
                client = await CheckBaseConfigServiceUrlAvailability(configuration, client);

                // Starts from the fallback version and switches to the configured one only if the
                // probe accepts it; otherwise the fallback is written back into the configuration
                // object's ConfigurationServiceVersion.
                var configServiceVersion = configuration.FallbackConfigurationServiceVersion;
                var strVer = configuration.ConfigurationServiceVersion;

                if (await ApiVersionIsSupported(strVer, client))
                {
                    configServiceVersion = strVer;
                }
                else
                {
                    configuration.ConfigurationServiceVersion = configuration.FallbackConfigurationServiceVersion;
                }

                // Example: version "v1", serviceName "QUADATO-Management-Service", environment
                // "prod" gives
                // "/api/v1/ServiceEndPoints?name=QUADATO-Management-Service&publicUrl=true&environment=prod";
                // a blank environment omits the last parameter.
                var path = $"/api/{configServiceVersion}/ServiceEndPoints?name={serviceName}&publicUrl=true";

                if (!string.IsNullOrWhiteSpace(configuration.Environment))
                {
                    path += $"&environment={configuration.Environment}";
                }

                // Uses the configuration URL as it stands after the availability check, which may
                // be the cached or fallback URL rather than the configured one.
                StateCache.Host = configuration.ConfigurationServiceUrl;
                using (var response = await client.GetAsync(path))
                {
                    // CheckResponse yields an empty string for success statuses, so strError is
                    // only filled for a failed request here.
                    strError = await Utility.CheckResponse(response);

                    if (response.IsSuccessStatusCode)
                    {
                        var responseString = await response.Content.ReadAsStringAsync();

                        var configResponse = JsonConvert.DeserializeObject<ConfigResponse[]>(responseString);
                        // Only the first entry is used; an empty array leaves isError true with an
                        // empty error string, and a body of null makes Length throw into the
                        // generic catch below.
                        if (configResponse.Length > 0)
                        {
                            serviceUrl = configResponse[0].url;

                            // The trailing slash matters when the URL serves as a base address:
                            // relative paths such as "app/organizations/{id}" are then resolved
                            // under its last segment instead of replacing it.
                            if (!serviceUrl.EndsWith("/"))
                            {
                                serviceUrl = $"{serviceUrl}/";
                            }

                            // A URL that fails this check is returned as serviceUrl but with
                            // isError still true, and is not stored in the in-memory dictionary.
                            if (Uri.IsWellFormedUriString(serviceUrl, UriKind.Absolute))
                            {
                                StateCache.ServiceUrlDic[serviceName] = serviceUrl;
                                isError = false;
                            }
                            else
                            {
                                strError = "invalid url: " + serviceUrl;
                                Global.Logger?.Error(strError);
                            }

                        }
                    }
                }

            }
            catch (HttpRequestException ex)
            {
                // Both handlers build the message as the outer message plus the innermost
                // exception's message; for an exception without inner exceptions the same text
                // appears twice.
                strError = ex.Message + " " + Utility.GetInnerExeptionMessage(ex);
            }
            catch (Exception ex)
            {
                strError = ex.Message + " " + Utility.GetInnerExeptionMessage(ex);
            }
            return (isError, serviceUrl, strError);
        }

        /// <summary>
        /// Probes GET /api/{version}/ServiceEndPoints with no query; any non-success status counts
        /// as unsupported, and exceptions from the request propagate to the caller's catch.
        /// </summary>
        private static async Task<bool> ApiVersionIsSupported(string strVer, HttpClient client)
        {
            var path = $"/api/{strVer}/ServiceEndPoints";
            using (var response = await client.GetAsync(path))
            {
                if (!response.IsSuccessStatusCode || response.StatusCode == System.Net.HttpStatusCode.BadRequest)
                {
                    return false;
                }
                return true;
            }
        }

        private static HttpClient InitializeHttpClient(AppConfiguration configuration)
        {
            var fileVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            var agentName = $"QUADATO.IdentityClient / {fileVersionInfo.FileVersion}";
            var client = EHttpClient.GetHttpClient(configuration.ConfigurationServiceUrl);
            client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", agentName);
            return client;
        }

        /// <summary>
        /// Returns a client whose base URL answered check_availability, mutating configuration's
        /// URL and Environment along the way. On failure it tries the URL cached under
        /// "configuration" if it differs from the current one, otherwise the fallback URL, and
        /// recurses. With an unchanged cache entry at most three URLs are tried (configured,
        /// cached, fallback); a failure on the fallback URL rethrows.
        /// </summary>
        private static async Task<HttpClient> CheckBaseConfigServiceUrlAvailability(AppConfiguration configuration, HttpClient client)
        {
            try
            {
                using (var response = await client.GetAsync("check_availability"))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        return client;
                    }
                    // A non-success status is turned into an exception so it takes the same
                    // fallback path as a connection error.
                    throw new Exception($"The Configuration Service URL {client.BaseAddress} does not respond or is not alive");
                }
            }
            catch (Exception ex)
            {
                Global.Logger?.Error(ex.Message);

                if (String.Equals(configuration.ConfigurationServiceUrl, configuration.FallbackConfigurationServiceUrl, StringComparison.InvariantCultureIgnoreCase))
                {
                    throw ex;

                }
                else
                {
                    var url = UserClientAuthData.GetServiceUrlFromCache("configuration");
                    // Requiring the cached URL to differ from the current one sends the next
                    // failure to the fallback branch instead of retrying the same cached URL.
                    if (!string.IsNullOrWhiteSpace(url) && !String.Equals(configuration.ConfigurationServiceUrl, url, StringComparison.InvariantCultureIgnoreCase))
                    {
                        configuration.ConfigurationServiceUrl = url;
                        // The environment is taken from the stored authentication data, replacing
                        // the one in configuration, and later becomes the environment filter of
                        // the endpoint query.
                        configuration.Environment = UserClientAuthData.GetAuthenticationData().Environment;
                        client = InitializeHttpClient(configuration);
                    }
                    else
                    {
                        configuration.ConfigurationServiceUrl = configuration.FallbackConfigurationServiceUrl;
                        // Clearing the environment means the endpoint query later carries no
                        // environment parameter.
                        configuration.Environment = "";
                        client = InitializeHttpClient(configuration);
                    }

                    return await CheckBaseConfigServiceUrlAvailability(configuration, client);
                }
            }
        }

        #region UserInfo

        /// <summary>
        /// Needs an access token, a resolvable management service URL, Sub and OrganizationId; if
        /// any is missing no request is made and an empty UserInfo comes back. Success is decided
        /// solely by a non-blank Email, and strMessage carries the resolver's error only when the
        /// URL could not be resolved.
        /// </summary>
        private static async Task<(UserInfo userInfo, bool bSuccess, string strMessage)> GetUserInfo(AuthenticationData authData)
        {
            var userInfo = new UserInfo();

            var strMessage = string.Empty;

            try
            {
                var access_token = authData.AccessToken;

                if (!string.IsNullOrWhiteSpace(access_token))
                {
                    var pairEmsServiceNameAndUrl = await GetEpulseServiceUrl("QUADATO-Management-Service");
                    var serviceUrl = pairEmsServiceNameAndUrl.serviceUrl;
                    if (string.IsNullOrWhiteSpace(serviceUrl))
                    {
                        strMessage = pairEmsServiceNameAndUrl.strErrorMessage;
                    }
                    if (!string.IsNullOrWhiteSpace(serviceUrl))
                    {
                        var httpClient = EHttpClient.GetHttpClient(serviceUrl);

                        // Set before the request so StateCache.Host names the management service
                        // rather than the configuration service used during URL resolution.
                        StateCache.Host = serviceUrl;

                        httpClient.SetBearerToken(access_token);

                        var subject = authData.Sub;
                        var organizationId = authData.OrganizationId;

                        if (!string.IsNullOrWhiteSpace(subject) && !string.IsNullOrWhiteSpace(organizationId))
                        {
                            // Example path: "app/users/{sub}/{organizationId}/information",
                            // resolved against the management service URL ending in "/"; a
                            // non-success status leaves userInfo empty and strMessage empty.
                            using (var response = await httpClient.GetAsync($"app/users/{subject}/{organizationId}/information"))
                            {
                                if (response.IsSuccessStatusCode)
                                {
                                    var content = await response.Content.ReadAsStringAsync();

                                    var bGood = true;
                                    try
                                    {
                                        var settings = new JsonSerializerSettings
                                        {
                                            NullValueHandling = NullValueHandling.Ignore
                                        };

                                        // NullValueHandling.Ignore skips JSON nulls, so members
                                        // keep their defaults instead of being set to null.
                                        userInfo = JsonConvert.DeserializeObject<UserInfo>(content, settings);
                                    }
                                    catch (Exception)
                                    {
                                        bGood = false;
                                    }

                                    // When typed deserialization throws, only Subject,
                                    // DisplayName, Email and the two picture URLs are filled by
                                    // hand from the JSON. If sub is not a GUID, the Guid
                                    // constructor throws first and none of the fields are set, so
                                    // Email stays blank and the call reports failure.
                                    if (bGood == false)
                                    {
                                        try
                                        {
                                            userInfo.Subject = new Guid(subject);

                                            var jobj = JObject.Parse(content);

                                            userInfo.DisplayName = jobj.SelectToken("displayName")?.ToString();
                                            userInfo.Email = jobj.SelectToken("email")?.ToString();

                                            userInfo.PictureThumbnailUrl = jobj.SelectToken("pictureThumbnailUrl")?.ToString();
                                            userInfo.PictureUrl = jobj.SelectToken("pictureUrl")?.ToString();
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                strMessage = ex.Message;
            }

            // The null-conditional covers a body of "null", for which deserialization returns null
            // instead of throwing.
            var bSuccess = !String.IsNullOrWhiteSpace(userInfo?.Email);

            return (userInfo, bSuccess, strMessage);

        }
        #endregion UserInfo

        #region OrganizationInfo
        /// <summary>
        /// Mirrors GetUserInfo for the organization endpoint but needs only OrganizationId, and
        /// success is a non-blank CompanyName. Unlike GetUserInfo, it does not copy the resolver's
        /// error into strMessage, so an unresolvable URL yields failure with an empty message.
        /// </summary>
        private static async Task<(Organization organization, bool bSuccess, string strMessage)> GetOrganizationInfo(AuthenticationData authData)
        {
            var organization = new Organization();

            var strMessage = string.Empty;

            try
            {
                var access_token = authData.AccessToken;

                if (!string.IsNullOrWhiteSpace(access_token))
                {
                    var pairEmsServiceNameAndUrl = await GetEpulseServiceUrl("QUADATO-Management-Service");
                    var serviceUrl = pairEmsServiceNameAndUrl.serviceUrl;
                    if (!string.IsNullOrWhiteSpace(serviceUrl))
                    {
                        var httpClient = EHttpClient.GetHttpClient(serviceUrl);

                        StateCache.Host = serviceUrl;

                        httpClient.SetBearerToken(access_token);

                        var organizationId = authData.OrganizationId;

                        if (!string.IsNullOrWhiteSpace(organizationId))
                        {
                            // Example path: "app/organizations/{organizationId}" under the
                            // management service URL.
                            using (var response = await httpClient.GetAsync($"app/organizations/{organizationId}"))
                            {
                                if (response.IsSuccessStatusCode)
                                {
                                    var content = await response.Content.ReadAsStringAsync();

                                    var bGood = true;
                                    try
                                    {
                                        var settings = new JsonSerializerSettings
                                        {
                                            NullValueHandling = NullValueHandling.Ignore,

                                        };

                                        organization = JsonConvert.DeserializeObject<Organization>(content, settings);
                                    }
                                    catch (Exception)
                                    {
                                        bGood = false;
                                    }

                                    if (bGood == false)
                                    {
                                        try
                                        {
                                            // A non-GUID organization id throws here and leaves
                                            // CompanyName unset, which makes the call report
                                            // failure.
                                            organization.OrganizationId = new Guid(organizationId);

                                            var jobj = JObject.Parse(content);

                                            organization.CompanyName = jobj.SelectToken("companyName")?.ToString();
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                strMessage = ex.Message;
            }

            var bSuccess = !String.IsNullOrWhiteSpace(organization?.CompanyName);

            return (organization, bSuccess, strMessage);

        }
        #endregion OrganizationInfo

        /// <summary>
        /// Resolves a service's base URL: in-memory dictionary hit first, then the configuration
        /// service, whose result is persisted through UserClientAuthData. If that fails, a
        /// persisted URL that is a well-formed absolute URI is promoted into the dictionary and
        /// clears the error. Otherwise the error is kept, or set to "Invalid Url!" when empty; a
        /// non-blank but malformed persisted value is still returned as serviceUrl alongside that
        /// error.
        /// </summary>
        public static async Task<(string serviceUrl, string strErrorMessage)> GetEpulseServiceUrl(string serviceName)
        {
            var serviceUrl = string.Empty;

            Global.Logger?.InfoFormat("GetEpulseServiceUrl start - serviceName={0}", serviceName);

            // On a miss TryGetValue sets serviceUrl to null, which the blank check treats like an
            // empty entry.
            StateCache.ServiceUrlDic.TryGetValue(serviceName, out serviceUrl);
            if (!string.IsNullOrWhiteSpace(serviceUrl))
            {
                Global.Logger?.InfoFormatExt("GetEpulseServiceUrl end - ServiceName={0}, ServiceUrl={1}", serviceName, serviceUrl);
                return (serviceUrl, String.Empty);
            }

            var (bError, strServiceUrl, strErrorMessage) = await GetEpulseServiceUrlFromConfigService(serviceName);

            // When the configuration service reports an error, any URL it returned, for example a
            // malformed one, is discarded.
            serviceUrl = bError ? string.Empty : strServiceUrl;

            Global.Logger?.InfoFormatExt("GetEpulseServiceUrl - via ConfigService - ServiceName={0}, ServiceUrl={1}, Error={2}", serviceName, serviceUrl, string.IsNullOrWhiteSpace(strErrorMessage)?"No":strErrorMessage);

            if (!String.IsNullOrWhiteSpace(serviceUrl))
            {
                // Only fresh configuration-service results are persisted; the in-memory dictionary
                // was already updated inside GetEpulseServiceUrlFromConfigService.
                UserClientAuthData.SetServiceUrlInCache(serviceName, serviceUrl);
            }
            else
            {
                serviceUrl = UserClientAuthData.GetServiceUrlFromCache(serviceName);

                if (!string.IsNullOrWhiteSpace(serviceUrl) && Uri.IsWellFormedUriString(serviceUrl, UriKind.Absolute))
                {
                    StateCache.ServiceUrlDic[serviceName] = serviceUrl;

                    Global.Logger?.InfoFormatExt("GetEpulseServiceUrl - from cache - ServiceName={0}, ServiceUrl={1}", serviceName, serviceUrl);
                    strErrorMessage = string.Empty;
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(strErrorMessage))
                    {
                        strErrorMessage = "Invalid Url!";
                    }
                }
            }

            Global.Logger?.Info("GetEpulseServiceUrl end");

            return (serviceUrl, strErrorMessage);

        }
    }
}
