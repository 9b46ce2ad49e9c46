/*
 * Runs sign-in and sign-out by starting an external identity client program and exchanging data
 * with it through shared memory, then makes the resulting user data visible across the process.
 * InitIdentityClient must be called first: it resolves the token manager from the static service
 * provider and fills the per-instance InitializationData, whose Initialized flag Signin, Signout,
 * GetUserProfile and GetHttpClient check before doing anything. Signin runs the external program,
 * reads the auth data it transmitted, updates the app configuration, fetches organization info and
 * seeds the token manager. GetHttpClient later asks that token manager for an access token to send
 * as a Bearer header. The static UserAuthenticationData, guarded by a lock, is set by Signin,
 * cleared by Signout and read by GetUserProfile.
 */
using Quadato.IdentityClient.Authentication;
using Quadato.IdentityClient.Common;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Quadato.IdentityClient.Core.Common;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using static System.Runtime.CompilerServices.RuntimeHelpers;
using Newtonsoft.Json.Linq;

namespace Quadato.IdentityClient.Management
{
    public class Authentication : IAuthentication
    {
        /// <summary>
        /// Static because it guards the static backing field below, which is shared by every
        /// instance.
        /// </summary>
        private static object _lock = new object();
        /// <summary>
        /// Stays null until a sign-in completes and goes back to null after a successful sign-out;
        /// GetUserProfile treats null as "not cached".
        /// </summary>
        private static AuthenticationData _userAuthenticationData = null;
        /// <summary>
        /// Per-instance state. ServiceProvider registers Authentication as a singleton, so when
        /// resolved from that container this state lasts as long as the container does.
        /// </summary>
        private InitializationData initializationData = new InitializationData();
        /// <summary>
        /// Null until InitIdentityClient resolves it. Signin and GetHttpClient use it only after
        /// the Initialized check, and Initialized is set only once this is non-null.
        /// </summary>
        private ITokenManagment _tokenManagment;

        public static AuthenticationData UserAuthenticationData
        {
            get
            {
                lock (_lock)
                {
                    return _userAuthenticationData;
                }
            }
            private set
            {
                lock (_lock)
                {
                    _userAuthenticationData = value;
                }
            }
        }

        #region IClientLibrary

        /// <summary>
        /// If the container was never built, the ?. yields null and the method returns
        /// TokenManagementError with Initialized still false. Only a successful call marks the
        /// instance ready, and a later call overwrites the earlier settings.
        /// </summary>
        public IdentityClientResponse InitIdentityClient(string strMainClientId, ApplicationMode mode, string strLocale, string strScopes = null)
        {
            IdentityClientResponse response = new IdentityClientResponse { StatusCode = IdentityStatusCode.Success };
            _tokenManagment = (ITokenManagment)Management.ServiceProvider.EICServiceProvider?.GetService(typeof(ITokenManagment));

            if (_tokenManagment is null)
            {
                response.StatusCode = IdentityStatusCode.TokenManagementError;
                response.Error = "Token management interface could not be initilaized!";
                return response;
            }

            initializationData.MainClientId = strMainClientId;
            initializationData.Mode = mode;
            initializationData.Scopes = strScopes;
            initializationData.Locale = strLocale;
            // Copied to the global locale because CallIdentityClientApp reads it from there,
            // lowercased, when building the calling parameters.
            Common.Global.Locale = strLocale;
            initializationData.Initialized = true;
            return response;
        }

        /// <summary>
        /// Clear resets the client id, mode, global locale, proxy and per-instance user data. The
        /// static UserAuthenticationData and the resolved token manager are left as they are.
        /// </summary>
        public IdentityClientResponse ExitAuthentication()
        {
            IdentityClientResponse response = new IdentityClientResponse();
            response.StatusCode = IdentityStatusCode.Success;
            initializationData.Clear();
            return response;
        }

        /// <summary>
        /// StatusCode is left at its default. The proxy is stored statically and sent to the
        /// external program on the next call. Constructing a new Authentication (its
        /// InitializationData constructor calls Clear) or calling ExitAuthentication resets it, so
        /// it must be set after those.
        /// </summary>
        public IdentityClientResponse SetProxy(EProxySettings proxySettings)
        {
            IdentityClientResponse response = new IdentityClientResponse();
            EHttpClient.ProxyConfiguration = proxySettings;

            return response;
        }

        /// <summary>
        /// Runs on a pool thread because CallIdentityClientApp blocks until the external program
        /// exits. The transmitted data is read even when the program exited with a failure code, so
        /// its error can replace the bare exit code. If the exit code fails but authData succeeds,
        /// the exit-code response is returned and no configuration or token setup happens.
        /// </summary>
        public Task<AuthenticationData> Signin()
        {
            return Task.Run(async () =>
            {
                var response = new AuthenticationData();

                if (initializationData.Initialized)
                {
                    response = initializationData.CallIdentityClientApp(CommandType.SignIn, out bool bProcessExited);

                    if (response.IsSuccess || bProcessExited)
                    {
                        // Also releases the auth-data shared memory that CallIdentityClientApp
                        // left open for this read.
                        ReadTransmittedAuthData(out AuthenticationData authData);

                        if (authData.IsSuccess)
                        {
                            if (response.IsSuccess)
                            {
                                // Copies the configuration service endpoint, its API version and
                                // the environment from the transmitted data into the app
                                // configuration before the organization lookup.
                                var configuration = AppConfiguration.GetConfiguration(false);
                                configuration.ConfigurationServiceUrl = authData.ConfigurationServiceUrl;
                                configuration.ConfigurationServiceVersion = authData.ConfigurationServiceApiVersion;
                                configuration.Environment = authData.Environment;

                                // Only Item3 of the returned tuple is used. It becomes both the
                                // returned response and the stored user data.
                                var ret = await EPulseHandler.GetUserOrganizationInfo(initializationData.MainClientId, authData);
                                response = ret.Item3;
                                initializationData.UserAuthData = ret.Item3;

                                UserAuthenticationData = initializationData.UserAuthData;

                                // Seeds the token manager with the tokens and service URL from the
                                // organization lookup result, not from the raw transmitted data.
                                _tokenManagment.InitTokenManagement(  initializationData.MainClientId, 
                                                                        initializationData.UserAuthData.AccessToken, 
                                                                        initializationData.UserAuthData.RefreshToken,
                                                                        initializationData.UserAuthData.IdentityServiceUrl,
                                                                        initializationData.Locale,
                                                                        initializationData.Scopes);
                            }
                        }
                        else
                            response = authData;
                    }
                }
                else
                {
                    response.StatusCode = IdentityStatusCode.NotInitialized;
                    response.Error = "Identity Client not initialized.";
                }

                return response;
            });
        }

        /// <summary>
        /// The process-exited flag is ignored here. User data is cleared only when the external
        /// program reports success, so after a failed sign-out the cached static data remains.
        /// </summary>
        public Task<IdentityClientResponse> Signout()
        {
            return Task.Run(() =>
            {
                var response = new IdentityClientResponse();

                if (initializationData.Initialized)
                {
                    response = initializationData.CallIdentityClientApp(CommandType.SignOut, out bool bProcessExited);

                    if (response.IsSuccess)
                    {
                        // The per-instance copy becomes an empty object while the static copy
                        // becomes null. GetUserProfile checks the static one.
                        initializationData.UserAuthData = new AuthenticationData(); //clear user auth data
                        UserAuthenticationData = null;
                    }
                }
                else
                {
                    response.StatusCode = IdentityStatusCode.NotInitialized;
                    response.Error = "Identity Client not initialized.";
                }

                return response;
            });
        }

        /// <summary>
        /// Get user profile
        /// </summary>
        public Task<IdentityClientResponse> GetUserProfile()
        {
            // If a signed-in user is cached, that data is returned directly, cast to the response
            // type. Otherwise the persisted data is loaded. An uninitialized instance gets
            // UserProfileError here rather than NotInitialized.
            if (initializationData.Initialized)
            {
                var authData = UserAuthenticationData;
                if (authData is not null)
                {
                    return Task.FromResult((IdentityClientResponse)authData);
                }
                else
                {
                    return ReadUserProfile(); 
                }
            }

            return Task.FromResult(new IdentityClientResponse() { StatusCode = IdentityStatusCode.UserProfileError, Error = "User Profile not available" });
        }

        /// <summary>
        /// The ref argument is assigned only when the token manager reports success with a
        /// non-empty access token. In every other case the caller's HttpClient is left unchanged,
        /// and a failed token response is returned as it came from the token manager.
        /// </summary>
        public IdentityClientResponse GetHttpClient(string strClientId, string url, ref HttpClient httpClient)
        {
            IdentityClientResponse response = new IdentityClientResponse();

            if (initializationData.Initialized)
            { 
                response = _tokenManagment.GetAccessToken(strClientId);

                if (response.IsSuccess && !string.IsNullOrEmpty(response.AccessToken))
                {
                    httpClient = EHttpClient.GetHttpClient(url);
                    if (httpClient is not null)
                    {
                        // Add access token to header 
                        httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", response.AccessToken);
                    }
                    else
                    {
                        response.StatusCode = IdentityStatusCode.Generalerror;
                        response.Error = "HttpClient object could not be created! Url=" + url;
                    }
                }
            }
            else
            {
                response.StatusCode = IdentityStatusCode.NotInitialized;
                response.Error = "Identity Client not initialized.";
            }

            return response;
        }


        #endregion

        #region local functions

        /// <summary>
        /// Loads the auth data for the main client id, then frees the auth-data shared memory. It
        /// must run after CallIdentityClientApp, which creates that memory and does not release it.
        /// </summary>
        private void ReadTransmittedAuthData(out AuthenticationData response)
        {
            AuthDataDpapi.Load(initializationData.MainClientId, out response, true);
            MemoryMappedAuthData.ReleaseAuthDataSharedMemory();
        }

        /// <summary>
        /// Unlike Signin, this never stores its result in UserAuthenticationData, so each call made
        /// while nothing is cached repeats the load and the organization lookup.
        /// </summary>
        private async Task<IdentityClientResponse> ReadUserProfile()
        {
            AuthenticationData authResponse = new AuthenticationData();
            AuthDataDpapi.Load(initializationData.MainClientId, out authResponse, false);
            if(authResponse.IsSuccess)
            {
                var ret = await EPulseHandler.GetUserOrganizationInfo(initializationData.MainClientId, authResponse);
                return ret.Item3;
            }
            // On a failed load, the load result itself, with its status and error, is returned.
            return authResponse;
        }

        #endregion




    }

    #region InitializationData

    /// <summary>
    /// Holds the settings from InitIdentityClient and drives the external program. Its constructor
    /// and Clear also reset the global locale and the static proxy configuration, so creating an
    /// instance affects state shared by the whole process.
    /// </summary>
    internal class InitializationData
    {
        #region properties
        public string MainClientId { get; set; } = string.Empty;

        public ApplicationMode Mode { get; set; }


        /// <summary>
        /// Clear does not touch Scopes or Locale, so after ExitAuthentication they keep the values
        /// of the last initialization.
        /// </summary>
        public string Scopes { get; set; } = string.Empty;

        public string Locale { get; set; } = "en-US";

        public bool Initialized { get; set; }

        public AuthenticationData UserAuthData { get; set; } = new AuthenticationData();
        #endregion

        public InitializationData()
        {
            Clear();
        }

        #region methods

        /// <summary>
        /// Order: check Initialized, reject Embedded mode, create the parameter and auth-data
        /// shared memory, write the JSON calling parameters, start the executable with the shared
        /// memory id, block until it exits and use its exit code as the status. The out flag is
        /// true only when the program was started and exited. Parameter memory is released at the
        /// end; auth-data memory is left for the caller to read and release.
        /// </summary>
        public AuthenticationData CallIdentityClientApp(CommandType command, out bool bIdentityClientProcessHasBeenStartedAndExitedSuccessfully)
        {
            AuthenticationData response = new AuthenticationData();
            bIdentityClientProcessHasBeenStartedAndExitedSuccessfully = false;

            if (!Initialized)
            {
                response.StatusCode = IdentityStatusCode.NotInitialized;
                response.Error = "Identity Client not initialized.";
                return response;
            }

            if (ApplicationMode.Embedded == Mode)
            {
                response.StatusCode = IdentityStatusCode.EmbeddedBrowserNotSupported;
                return response;
            }

            IdentityStatusCode statusCode = MemoryMappedAuthData.CreateParameterSharedMemory();
            if (statusCode != IdentityStatusCode.Success)
            {
                response.StatusCode = statusCode;
                response.Error = "Creating memory mapped for calling parameters failed!";
                return response;
            }

            statusCode = MemoryMappedAuthData.CreateAuthDataSharedMemory();

            // Command, mode and locale are lowercased, e.g. CommandType.SignIn becomes "signin"
            // and ApplicationMode.SystemBrowser becomes "systembrowser".
            statusCode = MemoryMappedAuthData.SendCallingParameter(Utility.ConvertToJson(new CallingParameter()
                                                                            {
                                                                                Command = command.ToString().ToLower(),
                                                                                ClientId = MainClientId,
                                                                                Mode = Mode.ToString().ToLower(),
                                                                                Locale = Common.Global.Locale.ToLower(),
                                                                                ProxyConfig = EHttpClient.ProxyConfiguration
                                                                            })
            );

            if (statusCode == IdentityStatusCode.Success)
            {
                Process process = null;
                try
                {
                    string strFullPath = Path.Combine(Shared.IdentityClientProgramRoot, "Quadato.IdentityClient.exe");
                    if (File.Exists(strFullPath))
                    {
                        // UseShellExecute is false so the executable is started directly with the
                        // --id argument naming the shared memory to read.
                        process = Process.Start(new ProcessStartInfo(strFullPath, $"--id {Common.Global.SharedMemoryId}") { UseShellExecute = false });
                        if (process is not null)
                        {
                            process.WaitForExit();

                            if (process.HasExited)
                            {
                                // The exit code is cast straight to IdentityStatusCode, so the
                                // external program reports its result with the same numeric codes.
                                response.StatusCode = (IdentityStatusCode)process.ExitCode;
                                bIdentityClientProcessHasBeenStartedAndExitedSuccessfully = true;
                            }
                            else
                            {
                                response.StatusCode = IdentityStatusCode.NotInitialized;
                                response.Error = "Identity Client not initialized.";
                            }
                        }
                        else
                        {
                            response.StatusCode = IdentityStatusCode.ConnectionFailed;
                            response.Error = "Identity Client process could not be created!";
                        }
                    }
                    else
                    { 
                        // Thrown only to reach the catch below, which turns it into
                        // ConnectionFailed with the searched directory in the error text.
                        throw new Exception("Quadato.IdentityClient.exe not found at " + Shared.IdentityClientProgramRoot);
                    }
                }
                catch(Exception ex)
                {
                    response.StatusCode = IdentityStatusCode.ConnectionFailed;
                    response.Error = "Identity Client process could not be created!" + " " + ex.Message ;
                }
                finally 
                {
                    // Once a process object exists, it is closed and disposed on every path,
                    // including the exception path.
                    if (process is not null)
                    {
                        process.Close();
                        process.Dispose();
                    }
                }
            }
            else
            {
                response.StatusCode = statusCode;
                response.Error = "Sending calling parameter failed!";
            }

            // Reached on every path after the parameter memory was created successfully, whether
            // sending or the process succeeded or failed.
            MemoryMappedAuthData.ReleaseParameterSharedMemory();

            return response;
        }

        /// <summary>
        /// Locale and proxy are static, so clearing one instance resets them for all callers.
        /// MainClientId and Initialized are reset, so Signin and the other methods report
        /// NotInitialized until InitIdentityClient runs again.
        /// </summary>
        public void Clear()
        {
            MainClientId = string.Empty;
            Mode = ApplicationMode.SystemBrowser;
            Common.Global.Locale = "en-US";
            Initialized = false;
            EHttpClient.ProxyConfiguration = new EProxySettings();
            UserAuthData = new AuthenticationData();
        }
        #endregion
    }
    #endregion
}
