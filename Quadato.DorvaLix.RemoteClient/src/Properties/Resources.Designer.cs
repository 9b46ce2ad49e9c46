namespace Quadato.DorvaLix.Remote.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>The client's message texts.</summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("Quadato.DorvaLix.Remote.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        /// <summary>Looks up "The client is not connected to a server."</summary>
        internal static string ClientNotConnected { get { return ResourceManager.GetString("ClientNotConnected", Culture); } }

        /// <summary>Looks up "No free port is available."</summary>
        internal static string NoPortAvailable { get { return ResourceManager.GetString("NoPortAvailable", Culture); } }

        /// <summary>Looks up "Port {0} is not free."</summary>
        internal static string PortNotFree { get { return ResourceManager.GetString("PortNotFree", Culture); } }

        /// <summary>Looks up "No connection to the server on port {0}."</summary>
        internal static string NoConnection { get { return ResourceManager.GetString("NoConnection", Culture); } }
    }
}
