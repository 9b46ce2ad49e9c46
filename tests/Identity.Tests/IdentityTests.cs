/*
 * Runs the identity client against the local services that Setup starts. It covers the DPAPI
 * sign-in cache, Signin and Signout through IAuthentication, the fallback for the configuration
 * service, the error text built from failed HTTP responses, access tokens for extra client ids,
 * and the EIdentityClientService front end. All tests share the cache file at
 * Cache.AuthDataCachePath, Setup's server and its process environment. The assembly turns off
 * parallel runs, so each test that reads the cache first stores a record in it or deletes it.
 */
using Newtonsoft.Json;
using Quadato.IdentityClient;
using Quadato.IdentityClient.Authentication;
using Quadato.IdentityClient.Authentification;
using Quadato.IdentityClient.Common;
using Quadato.IdentityClient.Management;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using Xunit;

namespace Identity.Tests
{
    public class IdentityTests
    {
        /// <summary>
        /// Reading Setup.Server runs Setup's static constructor once, before the first test body.
        /// That constructor prepares the folders, the registry and the server that every test below
        /// uses.
        /// </summary>
        public IdentityTests()
        {
            Assert.NotNull(Setup.Server);
        }

        /// <summary>
        /// Resolves IAuthentication from the service provider and initialises it for
        /// DesktopPlatform in interactive mode. The success of that initialisation is asserted
        /// here, so a later failure points at the call under test and not at setup.
        /// </summary>
        static IAuthentication Authentication()
        {
            var auth = (IAuthentication)Quadato.IdentityClient.Management.ServiceProvider.Initialize().GetService(typeof(IAuthentication));
            Assert.True(auth.InitIdentityClient(ClientIds.DesktopPlatform, ApplicationMode.Interactive, "en-US").IsSuccess);
            return auth;
        }

        [Fact]
        public void CacheStoresAndLoadsSigninAndTellsEmptyOrBroken()
        {
            var record = Setup.SigninRecord();
            AuthDataDpapi.Store(ClientIds.DesktopPlatform, record);
            // Store has to encrypt the record: the raw access token must not appear anywhere in
            // the cache file's text.
            Assert.DoesNotContain(record.AccessToken, File.ReadAllText(Cache.AuthDataCachePath));

            // Loading with a different client id still returns the record stored under
            // DesktopPlatform. The returned ClientId is the id that was asked for, not the id used
            // to store it.
            AuthDataDpapi.Load("Other", out AuthenticationData data);
            Assert.True(data.IsSuccess);
            Assert.Equal(record.AccessToken, data.AccessToken);
            Assert.Equal(record.Sub, data.Sub);
            Assert.Equal("Other", data.ClientId);

            // Replaces the DesktopPlatform entry with a base64 blob that Store never wrote. Load
            // then reports IntegrityCheckFailed in the status code instead of returning data.
            File.WriteAllText(Cache.AuthDataCachePath, "{\"DesktopPlatform\":\"" + Convert.ToBase64String(new byte[64]) + "\"}");
            AuthDataDpapi.Load(ClientIds.DesktopPlatform, out data);
            Assert.Equal(IdentityStatusCode.IntegrityCheckFailed, data.StatusCode);

            // A missing cache file gives a separate code from a broken one. The enum member is
            // spelled as it stands.
            File.Delete(Cache.AuthDataCachePath);
            AuthDataDpapi.Load(ClientIds.DesktopPlatform, out data);
            Assert.Equal(IdentityStatusCode.IntegrityCheckFailedNoEncyrptedDataFound, data.StatusCode);
        }

        [Fact]
        public void SigninReadsCachedSigninFillsProfileAndSignoutClearsIt()
        {
            var record = Setup.SigninRecord();
            AuthDataDpapi.Store(ClientIds.DesktopPlatform, record);
            var auth = Authentication();

            // Signin takes the cached record here instead of asking the user. The profile fields
            // come from the server's user, and OrganizationName carries the user's CompanyName.
            var signin = auth.Signin().Result;
            Assert.True(signin.IsSuccess, signin.Error);
            Assert.Equal(record.AccessToken, signin.AccessToken);
            Assert.Equal(Setup.User.DisplayName, signin.DisplayName);
            Assert.Equal(Setup.User.Email, signin.Email);
            Assert.Equal(Setup.User.CompanyName, signin.OrganizationName);
            Assert.Equal(Setup.User.Email, auth.GetUserProfile().Result.Email);

            // GetHttpClient fills the ref argument with a client whose Authorization header
            // parameter is the cached access token.
            HttpClient client = null;
            Assert.True(auth.GetHttpClient(ClientIds.DesktopPlatform, Setup.Server.ManagementServiceUrl, ref client).IsSuccess);
            Assert.Equal(record.AccessToken, client.DefaultRequestHeaders.Authorization.Parameter);

            // Signout deletes the cache file. A later GetUserProfile therefore finds no encrypted
            // data and reports the same code as a test that deletes the file by hand.
            Assert.True(auth.Signout().Result.IsSuccess);
            Assert.False(File.Exists(Cache.AuthDataCachePath));
            Assert.Equal(IdentityStatusCode.IntegrityCheckFailedNoEncyrptedDataFound, auth.GetUserProfile().Result.StatusCode);
        }

        [Fact]
        public void SigninWithoutSigninDataOrHelperReportsError()
        {
            File.Delete(Cache.AuthDataCachePath);
            var auth = Authentication();
            Assert.Equal(IdentityStatusCode.IntegrityCheckFailedNoEncyrptedDataFound, auth.Signin().Result.StatusCode);

            // Renaming the helper executable makes Signin fail with ConnectionFailed and an error
            // containing "not found", even though a cached record exists. The finally block puts
            // the helper back, so later tests can still start it, and removes the cache.
            string helper = Shared.IdentityClientProgramRoot + "Quadato.IdentityClient.exe";
            File.Move(helper, helper + ".off");
            try
            {
                AuthDataDpapi.Store(ClientIds.DesktopPlatform, Setup.SigninRecord());
                var signin = auth.Signin().Result;
                Assert.Equal(IdentityStatusCode.ConnectionFailed, signin.StatusCode);
                Assert.Contains("not found", signin.Error);
            }
            finally
            {
                File.Move(helper + ".off", helper);
                File.Delete(Cache.AuthDataCachePath);
            }
        }

        [Fact]
        public void ConfigServiceFallsBackToFallbackUrlAndVersion()
        {
            // GetConfiguration(false) returns the object the handler reads, so the test changes it
            // directly. Port 1 on loopback makes the primary URL unreachable. After the fallback
            // succeeds, the handler writes the fallback URL and version back into the primary
            // fields.
            var configuration = AppConfiguration.GetConfiguration(false);
            configuration.ConfigurationServiceUrl = "http://127.0.0.1:1/";
            configuration.FallbackConfigurationServiceUrl = Setup.Server.ConfigurationServiceUrl;
            configuration.ConfigurationServiceVersion = "v9";
            configuration.FallbackConfigurationServiceVersion = Setup.Server.ApiVersion;

            var (isError, url, error) = EPulseHandler.GetEpulseServiceUrlFromConfigService("QUADATO-Management-Service").Result;
            Assert.False(isError, error);
            Assert.Equal(Setup.Server.ManagementServiceUrl, url);
            Assert.Equal(Setup.Server.ConfigurationServiceUrl, configuration.ConfigurationServiceUrl);
            Assert.Equal(Setup.Server.ApiVersion, configuration.ConfigurationServiceVersion);
        }

        [Fact]
        public void FailedResponseMessageKeepsBodyWithoutErrorsList()
        {
            // When a body has no errors list, or the list is empty, the message ends with the
            // whole body text. A non-empty list is instead shown as "Errors:" followed by two
            // spaces and the entries.
            foreach (string body in new[] { "{\"title\":\"One or more errors occurred.\"}", "{\"errors\":[]}" })
            {
                var response = new HttpResponseMessage(HttpStatusCode.BadRequest) { Content = new StringContent(body) };
                Assert.EndsWith(body, Utility.CheckResponse(response).Result);
            }
            var listed = new HttpResponseMessage(HttpStatusCode.BadRequest) { Content = new StringContent("{\"errors\":[\"unknown version\"]}") };
            Assert.EndsWith("Errors:  unknown version", Utility.CheckResponse(listed).Result);
        }

        [Fact]
        public void TokenManagementGivesTokensOfRegisteredIdsOnly()
        {
            var tokens = new TokenManagement();
            tokens.RegisterClientId("PartsManagementClient");
            // An id that is registered before InitTokenManagement gets AuthDataEmpty, because no
            // main token exists yet.
            Assert.Equal(IdentityStatusCode.AuthDataEmpty, tokens.GetAccessToken("PartsManagementClient").StatusCode);
            tokens.InitTokenManagement(ClientIds.DesktopPlatform, "main-token", Setup.User.RefreshToken, Setup.Server.IdentityServiceUrl, "en-US");

            Assert.Equal("main-token", tokens.GetAccessToken(ClientIds.DesktopPlatform).AccessToken);
            // The registered extra id gets its own access token from the identity service through
            // the refresh token. That token differs from the main one, while an id that was never
            // registered gets ClientIdNotRegistered.
            var parts = tokens.GetAccessToken("PartsManagementClient");
            Assert.True(parts.IsSuccess, parts.Error);
            Assert.False(string.IsNullOrEmpty(parts.AccessToken));
            Assert.NotEqual("main-token", parts.AccessToken);
            Assert.Equal(IdentityStatusCode.ClientIdNotRegistered, tokens.GetAccessToken("Unknown").StatusCode);

            // After re-initialising with a refresh token that Setup never gave the server, the
            // extra id's request fails with TokenManagementError. The token fetched earlier is not
            // handed back.
            tokens.InitTokenManagement(ClientIds.DesktopPlatform, "main-token", "revoked", Setup.Server.IdentityServiceUrl, "en-US");
            Assert.Equal(IdentityStatusCode.TokenManagementError, tokens.GetAccessToken("PartsManagementClient").StatusCode);
        }

        [Fact]
        public void FrontEndSignsInThroughLoadedManagementAndHandsCookiesAndTokens()
        {
            // Before InitIdentityClient, the EIdentityClient singleton refuses Signin with
            // NotInitialized.
            Assert.Equal(IdentityStatusCode.NotInitialized, EIdentityClient.Instance.Signin().Result.StatusCode);
            var service = EIdentityClientService.Instance.Value;
            var init = service.InitIdentityClient(ClientIds.DesktopPlatform, ApplicationMode.Interactive, "en-US");
            Assert.True(init.IsSuccess, init.Error);

            var record = Setup.SigninRecord();
            // The serialised record in EIC_SIGNIN_DATA is the sign-in data that Signin succeeds
            // with here. The finally block clears the variable so no other test sees it.
            Environment.SetEnvironmentVariable("EIC_SIGNIN_DATA", JsonConvert.SerializeObject(record));
            try
            {
                var signin = service.Signin();
                Assert.True(signin.IsSuccess, signin.StatusCode + signin.Error);
            }
            finally
            {
                Environment.SetEnvironmentVariable("EIC_SIGNIN_DATA", null);
            }
            Assert.True(service.Authenticated);
            string cookies = null, url = null;
            // Gives back the cookie list as JSON together with the identity service URL. The first
            // cookie is the "idsrv" cookie that SigninRecord made.
            Assert.True(service.GetIdentityClientCookies(ref cookies, ref url));
            Assert.Equal(Setup.Server.IdentityServiceUrl, url);
            Assert.Equal("idsrv", JsonConvert.DeserializeObject<List<Cookie>>(cookies)[0].Name);
            Assert.Equal(Setup.User.CompanyName, EIdentityClient.Instance.GetUserProfile().Result.OrganizationName);

            Assert.True(service.RegisterClientId("PartsManagementClient").IsSuccess);
            Assert.True(service.GetAccessToken("PartsManagementClient").IsSuccess);
            Assert.Equal(record.AccessToken, service.GetAccessToken(ClientIds.DesktopPlatform).AccessToken);

            // After Signout, Signedout is true, Authenticated is false and the cookies can no
            // longer be fetched. Exit then ends the singleton's session.
            Assert.True(service.Signout().IsSuccess);
            Assert.True(service.Signedout);
            Assert.False(service.Authenticated);
            Assert.False(service.GetIdentityClientCookies(ref cookies, ref url));
            Assert.True(EIdentityClient.Instance.Exit().IsSuccess);
        }
    }
}
