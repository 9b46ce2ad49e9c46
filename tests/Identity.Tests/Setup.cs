/*
 * Builds the single environment the identity tests share, in a static constructor that runs on
 * first use of Setup. It starts from a clean state by deleting the previous run's root folder and
 * the temp files named QuadatoIdentityClient*, and by clearing EIC_SIGNIN_DATA. Only then does it
 * prepare the folders, start the local identity services and register one user with them.
 */
using IdentityServices;
using Newtonsoft.Json;
using Quadato.IdentityClient;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using TestSupport;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Identity.Tests
{
    /// <summary>
    /// One setting for the process: home of the DPAPI keys and the cache, the registry with the
    /// identity-client folder (034's file and the helper stand-in), the local services on 127.0.0.1.
    /// </summary>
    static class Setup
    {
        /// <summary>
        /// Shared by every test for the whole process and never restarted.
        /// </summary>
        public static readonly IdentityServicesServer Server;
        public static readonly IdentityServicesServer.User User;

        static Setup()
        {
            string root = Path.Combine(Path.GetTempPath(), "identity-tests");
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
            foreach (string map in Directory.GetFiles(Path.GetTempPath(), "QuadatoIdentityClient*"))
            {
                File.Delete(map);
            }
            // Clears sign-in data that an earlier process may have left in the environment.
            // Otherwise the front end could sign in from it without the test asking.
            Environment.SetEnvironmentVariable("EIC_SIGNIN_DATA", null);
            // Sets the environment variables and the registry value before the server or any
            // client reads them.
            IdentityClientFolder.Prepare(root);

            Server = new IdentityServicesServer();
            User = new IdentityServicesServer.User
            {
                Sub = Guid.NewGuid().ToString(), OrganizationId = Guid.NewGuid().ToString(), DisplayName = "Ann Lee",
                Email = "ann@example.org", CompanyName = "Lee Engineering", RefreshToken = Guid.NewGuid().ToString("N")
            };
            // Registering the user lets the profile lookups resolve its sub and lets the refresh
            // token obtain tokens for other client ids.
            Server.Users.Add(User);
        }

        /// <summary>
        /// Each call makes new access and identity tokens. The refresh token, sub and organization
        /// stay those of the single registered user, and the cookie list holds one "idsrv" cookie
        /// for 127.0.0.1.
        /// </summary>
        public static AuthenticationData SigninRecord()
        {
            return new AuthenticationData
            {
                StatusCode = IdentityStatusCode.Success, AccessToken = Guid.NewGuid().ToString("N"), RefreshToken = User.RefreshToken,
                IdentityToken = Guid.NewGuid().ToString("N"), Sub = User.Sub, OrganizationId = User.OrganizationId,
                IdentityServiceUrl = Server.IdentityServiceUrl, ConfigurationServiceUrl = Server.ConfigurationServiceUrl,
                ConfigurationServiceApiVersion = Server.ApiVersion,
                Cookies = JsonConvert.SerializeObject(new List<Cookie> { new Cookie("idsrv", Guid.NewGuid().ToString("N"), "/", "127.0.0.1") }),
            };
        }
    }
}
