using System;
using Microsoft.Practices.Unity;

namespace Quadato.EC.Contracts.Common
{
    /// <summary>Static container for the service binding.</summary>
    public static class InstanceRegistry
    {
        private static UnityContainer s_UnityContainer = new UnityContainer();

        /// <summary> 
        /// Sets an interface to the passed implementation.
        /// </summary>
        /// <param name="type">The type for the mapping.</param>
        /// <param name="implementation">The object which is the implementation of the mapped type.</param>
        public static void SetImplementation(Type type, object implementation)
        {
            s_UnityContainer.RegisterInstance(type, implementation);
        }

        public static void SetImplementationType<TFrom, TTo>() 
            where TTo : TFrom
        {
            s_UnityContainer.RegisterType<TFrom, TTo>();
        }

        /// <summary>
        /// Gets the registered implementation to the interface.
        /// </summary>
        /// <typeparam name="T">Type for the implementation (normally an interface).</typeparam>
        /// <exception cref="InterfaceNotBoundException">The type is not registered or bound.</exception>
        /// <returns>The implementation for the given type.</returns>
        public static T GetImplementation<T>() where T : class
        {
            if (s_UnityContainer.IsRegistered(typeof(T)) == false)
            {
                throw new InterfaceNotBoundException("No implementation for " + typeof(T) + " was given.");
            }
            
            var impl = s_UnityContainer.Resolve<T>();

            if (impl == null)
            {
                throw new InterfaceNotBoundException("The implementation bound to " + typeof(T) + " is not castable to this type");
            }
            return impl;
        }
        
        /// <summary>
        /// Returns the implementation for the given interface. If no implementation was registered, it returns NULL.
        /// </summary>
        /// <typeparam name="T">interface type for implementation.</typeparam>
        public static T GetImplementationOrNull<T>() where T : class
        {
            if (s_UnityContainer.IsRegistered(typeof(T)) == false)
            {
                return null;
            }
            return s_UnityContainer.Resolve<T>();
        }

        public static void Clear()
        {
            s_UnityContainer = new UnityContainer();
        }
    }

    public class InterfaceNotBoundException : Exception
    {
        public InterfaceNotBoundException(string message) : base(message)
        {
        }
    }
}
