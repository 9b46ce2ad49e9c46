/*
 * Hands out HttpClient instances for absolute base addresses through an IHttpClientFactory, with
 * one named client per host, and routes traffic through a proxy that GetProxy picks from
 * ProxyConfiguration. The host list, service collection, provider and factory are static and
 * change only under _httpClientLock. A new host rebuilds the provider, while a known host reuses
 * the current factory. If the factory path fails, a plain HttpClient with the same proxy and
 * headers is built instead.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Quadato.IdentityClient
{

    public class EHttpClient
    {
        /// <summary>
        /// Proxy configuration settings
        /// </summary>
        public static EProxySettings ProxyConfiguration { get; set; } = new EProxySettings();

        private static List<string> _registredHosts = new List<string>();

        private static IServiceCollection _serviceCollection = new ServiceCollection();
        private static IHttpClientFactory _httpClientFactory = null;

        private static object _httpClientLock = new object();

        private static ServiceProvider _serviceProvider = null;

        /// <summary>
        /// Order of precedence: UseSystemProxy, then Active with an explicit Address, then Active
        /// with a ScriptAddress. Otherwise, or if any step throws, the method returns null and sets
        /// no credentials.
        /// </summary>
        public static IWebProxy GetProxy(string uri)
        {
            IWebProxy wp = null;
            try
            {
                if (EHttpClient.ProxyConfiguration.UseSystemProxy)
                {   // use system settings
                    wp = WebRequest.GetSystemWebProxy();
                }
                else if (EHttpClient.ProxyConfiguration.Active)
                {
                    if (!string.IsNullOrWhiteSpace(EHttpClient.ProxyConfiguration.Address))
                    {   // User defined
                        // A negative Port means the address is used as given; for example, Address
                        // "proxy" with Port 8080 becomes a proxy at proxy:8080.
                        wp = EHttpClient.ProxyConfiguration.Port < 0 ? new WebProxy(EHttpClient.ProxyConfiguration.Address) :
                            new WebProxy(EHttpClient.ProxyConfiguration.Address, EHttpClient.ProxyConfiguration.Port);
                    }
                    else if (!string.IsNullOrWhiteSpace(EHttpClient.ProxyConfiguration.ScriptAddress))
                    {
                        // ScriptAddress is only checked for being set. The proxy itself comes from
                        // the system settings for this uri, and none is used when the system
                        // reports the uri as bypassed.
                        Uri uriProxy = WebRequest.GetSystemWebProxy().GetProxy(new Uri(uri));
                        if (!WebRequest.GetSystemWebProxy().IsBypassed(new Uri(uri)) && uriProxy != null)
                        {   // System automatic script based settings.
                            wp = new WebProxy(uriProxy);
                        }
                    }
                }
            }
            catch (Exception) { }

            if (wp != null)
            {
                // With no User set, the process's default network credentials are sent to the
                // proxy.
                wp.Credentials = string.IsNullOrWhiteSpace(EHttpClient.ProxyConfiguration.User) ?
                    System.Net.CredentialCache.DefaultNetworkCredentials :
                    new System.Net.NetworkCredential(EHttpClient.ProxyConfiguration.User, EHttpClient.ProxyConfiguration.Password, EHttpClient.ProxyConfiguration.Domain);
            }

            return wp;
        }


        /// <summary>
        /// Create a HTTP client instance.
        /// </summary>
        /// <returns>HTTP client instance.</returns>
        public static HttpClient GetHttpClient(string baseAddress)
        {
            // A relative or malformed address returns null, not a fallback client.
            if (!Uri.IsWellFormedUriString(baseAddress, UriKind.Absolute))
            {
                return null;
            }

            HttpClient client = null;
            lock (_httpClientLock)
            {
                try
                {
                    Uri uri = new Uri(baseAddress);

                    if (!_registredHosts.Contains(uri.Host))
                    {
                        _registredHosts.Add(uri.Host);

                        foreach (var host in _registredHosts)
                        {
                            // The lambdas run when the factory builds a handler, so GetProxy sees
                            // the baseAddress of the call that registered this host.
                            _serviceCollection.AddHttpClient(uri.Host).
                            ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler { Proxy = EHttpClient.GetProxy(baseAddress) }).
                            ConfigureHttpClient(httpClient =>
                            {
                                httpClient.DefaultRequestHeaders.Clear();
                                httpClient.DefaultRequestHeaders.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue() { NoCache = true };
                            });
                        }

                        // The old provider is disposed only after the new one is built, and the
                        // factory is then taken from the new provider.
                        ServiceProvider oldServiceProvider = _serviceProvider;
                        _serviceProvider = _serviceCollection.BuildServiceProvider();
                        oldServiceProvider?.Dispose();
                        _httpClientFactory = _serviceProvider.GetService<IHttpClientFactory>();
                    }

                    if (_httpClientFactory != null)
                    {
                        // BaseAddress is set per call, so two addresses on one host share the
                        // named configuration but each keeps its own base.
                        client = _httpClientFactory.CreateClient(uri.Host);
                        client.BaseAddress = uri;
                    }
                }
                catch (Exception) { }
                finally
                {
                    // Also reached when the factory path threw or produced no client; this
                    // fallback is built inside the lock with the same proxy and no-cache header.
                    if (client == null)
                    {
                        client = new HttpClient(new HttpClientHandler { Proxy = EHttpClient.GetProxy(baseAddress) });
                        client.BaseAddress = new Uri(baseAddress);
                        client.DefaultRequestHeaders.Clear();
                        client.DefaultRequestHeaders.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue() { NoCache = true };
                    }
                }
            }

            return client;
        }
    }
}
