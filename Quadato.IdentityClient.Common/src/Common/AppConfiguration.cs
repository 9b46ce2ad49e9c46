/*
 * One shared instance whose four service settings are read from appSettings once, when the class
 * is first initialized; a missing key becomes an empty string, and Environment starts empty.
 * GetConfiguration ignores useSecretsFile and always returns that same instance, so a setter
 * called by one caller changes what every other caller sees.
 */
using System.Configuration;

namespace Quadato.IdentityClient.Common
{
    /// <summary>
    /// Configuration service settings of the process; the fallback values come from the appSettings of the program.
    /// </summary>
    public class AppConfiguration
    {
        private static readonly AppConfiguration _configuration = new AppConfiguration();

        public string ConfigurationServiceUrl { get; set; } = ConfigurationManager.AppSettings["ConfigurationServiceUrl"] ?? string.Empty;
        public string ConfigurationServiceVersion { get; set; } = ConfigurationManager.AppSettings["ConfigurationServiceVersion"] ?? string.Empty;
        public string FallbackConfigurationServiceUrl { get; set; } = ConfigurationManager.AppSettings["FallbackConfigurationServiceUrl"] ?? string.Empty;
        public string FallbackConfigurationServiceVersion { get; set; } = ConfigurationManager.AppSettings["FallbackConfigurationServiceVersion"] ?? string.Empty;
        public string Environment { get; set; } = string.Empty;

        public static AppConfiguration GetConfiguration(bool useSecretsFile)
        {
            return _configuration;
        }
    }
}
