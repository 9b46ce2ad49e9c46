using log4net;
using System;
using System.IO;

namespace Quadato.IdentityClient.Common
{
    /// <summary>
    /// Settings shared by the calling library and the identity client program.
    /// </summary>
    public static class Global
    {
        public static ILog Logger { get; set; }

        public static string Locale { get; set; } = "en-US";

        /// <summary>
        /// Id of the memory mapped files of one call, handed to the identity client program with --id.
        /// </summary>
        public static string SharedMemoryId { get; set; } = string.Empty;

        public static readonly string QuadatoMemoryMappedCallingParameterName = "QuadatoIdentityClientCallingParameter_";
        public static readonly string QuadatoMemoryMappedAuthDataName = "QuadatoIdentityClientAuthData_";

        public static long SharedMemoryCapacity { get; set; } = 64 * 1024;
        public static long SharedAuthDataMemoryCapacity { get; set; } = 1024 * 1024;

        public static bool UseWebView2 { get; set; }
        public static bool? UseWebView2FromConfiguration { get; set; }
    }

    public static class Cache
    {
        /// <summary>
        /// The encrypted authentication data file in %appdata%\QUADATO\IdentityClient.
        /// </summary>
        public static string AuthDataCachePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "QUADATO", "IdentityClient", "AuthData.dat");
    }
}
