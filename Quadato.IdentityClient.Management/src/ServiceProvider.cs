/*
 * Builds a dependency container with Authentication and TokenManagement registered as singletons
 * for their interfaces. It is stored statically so InitIdentityClient can resolve the token
 * manager. Calling Initialize again replaces the container and its singletons.
 */
using Quadato.IdentityClient.Authentication;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace Quadato.IdentityClient.Management
{
    public class ServiceProvider
    {
        public static IServiceProvider EICServiceProvider { get; set; }
        
        public static IServiceProvider Initialize() 
        {
            IServiceCollection services = new ServiceCollection();
            Action<IServiceCollection> addDependencies = s =>
            {
                s.AddSingleton<IAuthentication, Authentication>();
                s.AddSingleton<ITokenManagment, TokenManagement>();
            };

            addDependencies(services);

            EICServiceProvider = services.BuildServiceProvider();

            return EICServiceProvider;
        }
    }
}
