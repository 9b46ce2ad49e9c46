/*
 * Process-wide singleton in front of an authentication service and a token-management service that
 * are loaded at run time. InitIdentityClient must come first: it loads a management assembly by
 * reflection, gets an IServiceProvider from it, resolves IAuthentication and ITokenManagment, and
 * forwards the initialization to the authentication service, whose success sets _initialized.
 * Exit, SetProxy, Signin, Signout, GetUserProfile and GetHttpClient forward only after a
 * successful initialization and otherwise return a default response. RegisterClientId and
 * GetAccessToken only need the token manager to have been resolved. Exceptions in the guarded
 * methods become responses with UnexpectedError instead of propagating.
 */
using Quadato.IdentityClient.Authentication;
using Quadato.IdentityClient.Management;
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace Quadato.IdentityClient.Authentification
{
    public class EIdentityClient : IEIdentityClient
    {
        /// <summary>
        /// Lazy&lt;T&gt; created this way is thread-safe by default, so concurrent first reads of
        /// Instance still build exactly one EIdentityClient.
        /// </summary>
        private static readonly Lazy<EIdentityClient> _mySingleton = new Lazy<EIdentityClient>(() => { return new EIdentityClient(); });
        private BindingRedirectAssemblyResolver _assemblyResolver;
        private IServiceProvider _serviceProvider = null;
        private IAuthentication _authentication = null;
        private ITokenManagment _tokenManagment = null;
        /// <summary>
        /// Written only by InitIdentityClient, from the IsSuccess of its final response; it gates
        /// all forwarding methods except RegisterClientId and GetAccessToken.
        /// </summary>
        private bool _initialized = false;

        private EIdentityClient()
        {
            _assemblyResolver = new BindingRedirectAssemblyResolver();
        }

        public static EIdentityClient Instance
        {
            get { return _mySingleton.Value; }
        }

        public IdentityClientResponse InitIdentityClient(string strMainClientId, ApplicationMode mode, string strLocale, string strScopes = null)
        {
            IdentityClientResponse response = new IdentityClientResponse()
            {
                StatusCode = IdentityStatusCode.NotInitialized
            };
            try
            {
                // Does nothing once a provider exists, so a repeated InitIdentityClient reuses the
                // loaded services; if loading failed, _serviceProvider stays null, _authentication
                // stays null and the call ends in NotInitializedAuthentication.
                InitializeServiceProvider();
                if (null != _serviceProvider)
                {
                    _authentication = (IAuthentication)_serviceProvider.GetService(typeof(IAuthentication));
                }
                if (null != _serviceProvider)
                {
                    _tokenManagment = (ITokenManagment)_serviceProvider.GetService(typeof(ITokenManagment));
                }

                if (null != _authentication)
                {
                    // The service's response replaces the local default entirely, so its IsSuccess
                    // alone decides _initialized.
                    response = _authentication.InitIdentityClient(strMainClientId, mode, strLocale, strScopes);
                }
                else
                {
                    response.StatusCode = IdentityStatusCode.NotInitializedAuthentication;
                    response.Error = string.Format("The authentication interface could not be initialized. StatusCode = {0}", response.StatusCode);
                }
            }
            catch (Exception e)
            {
                response.Error = e.Message;
                response.StatusCode = IdentityStatusCode.UnexpectedError;
            }
            // Assigned on every path, including after an exception, so a failed re-initialization
            // turns the gated methods off again.
            _initialized = response.IsSuccess;
            return response;
        }

        public IdentityClientResponse Exit()
        {
            IdentityClientResponse response = new IdentityClientResponse()
            {
                StatusCode = IdentityStatusCode.NotInitialized
            };

            if (_initialized)
            {
                try
                {
                    if (null != _authentication)
                    {
                        response = _authentication.ExitAuthentication();
                    }
                    if (null != _tokenManagment)
                    {
                        IdentityClientResponse tokenResponse = _tokenManagment.ExitTokenManagement();
                        // Both services are shut down, but the token manager's result is returned
                        // only when there is no authentication service or its exit succeeded. For
                        // example, if authentication exit fails and token exit succeeds, the
                        // authentication failure is what the caller sees.
                        if (null == _authentication || response.IsSuccess)
                        {
                            response = tokenResponse;
                        }
                    }
                }
                catch (Exception e)
                {
                    response.Error = e.Message;
                    response.StatusCode = IdentityStatusCode.UnexpectedError;
                }
            }
            return response;
        }

        public IdentityClientResponse SetProxy(EProxySettings proxySettings)
        {
            IdentityClientResponse response = new IdentityClientResponse()
            {
                StatusCode = IdentityStatusCode.NotInitialized
            };

            if (_initialized)
            {
                try
                {
                    if (null != _authentication)
                    {
                        response = _authentication.SetProxy(proxySettings);
                    }
                }
                catch (Exception e)
                {
                    response.Error = e.Message;
                    response.StatusCode = IdentityStatusCode.UnexpectedError;
                }
            }
            return response;
        }

        public Task<AuthenticationData> Signin()
        {
            AuthenticationData response = new AuthenticationData()
            {
                StatusCode = IdentityStatusCode.NotInitialized
            };

            if (_initialized)
            {
                try
                {
                    if (null != _authentication)
                    {
                        // The service's task is returned as it is; only exceptions thrown while
                        // obtaining the task are caught here, and a task that faults later reaches
                        // the caller unchanged.
                        return _authentication.Signin();
                    }
                }
                catch (Exception e)
                {
                    response.Error = e.Message;
                    response.StatusCode = IdentityStatusCode.UnexpectedError;
                }
            }
            // An already completed task: NotInitialized when not initialized or no authentication
            // service exists, UnexpectedError after a caught exception.
            return Task.FromResult(response);
        }

        public Task<IdentityClientResponse> Signout()
        {
            IdentityClientResponse response = new IdentityClientResponse()
            {
                StatusCode = IdentityStatusCode.NotInitialized
            };

            if (_initialized)
            {
                try
                {
                    if (null != _authentication)
                    {
                        return _authentication.Signout();
                    }
                }
                catch (Exception e)
                {
                    response.Error = e.Message;
                    response.StatusCode = IdentityStatusCode.UnexpectedError;
                }
            }
            return Task.FromResult(response);
        }

        public Task<IdentityClientResponse> GetUserProfile()
        {
            if (_initialized)
            {
                try
                {
                    if (null != _authentication)
                    {
                        return _authentication.GetUserProfile();
                    }
                }
                catch (Exception e)
                {
                    return Task.FromResult(new IdentityClientResponse() { StatusCode = IdentityStatusCode.GetUserProfileError, Error = e.Message });
                }
            }
            // Unlike the other forwarding methods, every failure here, including not being
            // initialized, reports GetUserProfileError.
            return Task.FromResult(new IdentityClientResponse() { StatusCode = IdentityStatusCode.GetUserProfileError });
        }

        public IdentityClientResponse RegisterClientId(string strClientId)
        {
            IdentityClientResponse response = new IdentityClientResponse()
            {
                StatusCode = IdentityStatusCode.NotInitialized
            };
            // Needs only a resolved token manager, not _initialized, so it works even when
            // authentication initialization failed; exceptions from the token manager are not
            // caught here.
            if (null != _tokenManagment)
            {
                response = _tokenManagment.RegisterClientId(strClientId);
            }
            return response;
        }

        public IdentityClientResponse GetAccessToken(string strClientId)
        {
            IdentityClientResponse response = new IdentityClientResponse()
            {
                StatusCode = IdentityStatusCode.NotInitialized
            };
            if (null != _tokenManagment)
            {
                response = _tokenManagment.GetAccessToken(strClientId);
            }
            return response;
        }

        public IdentityClientResponse GetHttpClient(string strClientId, string url, ref HttpClient httpClient)
        {
            IdentityClientResponse response = new IdentityClientResponse()
            {
                StatusCode = IdentityStatusCode.NotInitialized
            };

            if (_initialized)
            {
                try
                {
                    if (null != _authentication)
                    {
                        // httpClient is passed on by ref, so the service can replace the caller's
                        // instance.
                        response = _authentication.GetHttpClient(strClientId, url, ref httpClient);
                    }
                }
                catch (Exception e)
                {
                    response.Error = e.Message;
                    response.StatusCode = IdentityStatusCode.UnexpectedError;
                }
            }
            return response;
        }

        private void InitializeServiceProvider()
        {
            if (_serviceProvider == null)
            {
                // Any failure while loading the assembly or invoking Initialize is swallowed and
                // leaves _serviceProvider null, so InitIdentityClient reports
                // NotInitializedAuthentication instead of throwing.
                try
                {
                    string strAssemblyName = "Quadato.IdentityClient.Management";
                    // The two literals concatenate to "Quadato.IdentityClient.Managementu.dll",
                    // which is looked for in Shared.IdentityClientProgramRoot.
                    strAssemblyName += "u.dll";
                    var assembly = Assembly.LoadFrom(Path.Combine(Shared.IdentityClientProgramRoot, strAssemblyName));
                    var type = assembly.GetType("Quadato.IdentityClient.Management.ServiceProvider");
                    if (null != type)
                    {
                        var method = type.GetMethod("Initialize");
                        if (method != null)
                        {
                            // Invoked with no target and no arguments, so Initialize has to be
                            // static and parameterless; otherwise Invoke throws and the catch
                            // below leaves the provider null.
                            _serviceProvider = (IServiceProvider)method.Invoke(null, null);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
