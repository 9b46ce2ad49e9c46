// Stand-in for the configurator extension's web assembly (not the real one): its start call.
using System;
using System.Collections.Generic;

namespace Quadato.EC.Web
{
    public static class Assembly
    {
        /// <summary>What the host told the extension at its start ("Language", "P8Version").</summary>
        public static Dictionary<string, string> HostInfo { get; } = new Dictionary<string, string>();

        /// <summary>Starts the extension with the host's "Name:value" lines; throws when the language is missing.</summary>
        public static bool Initialize(string info)
        {
            foreach (string line in info.Split('\n'))
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                    HostInfo[line.Substring(0, colon)] = line.Substring(colon + 1).Trim();
            }
            if (!HostInfo.ContainsKey("Language"))
                throw new ArgumentException("The host's language is missing.");
            return true;
        }
    }
}
