/*
 * Holds proxy configuration: whether the proxy is active, whether the system proxy is used, an
 * address and port, plain and encrypted passwords with a user and domain, and a script address.
 */
namespace Quadato.IdentityClient
{
	public class EProxySettings
	{
		public bool UseSystemProxy { get; set; } = true;
		public string Address { get; set; } = string.Empty;
		/// <summary>
		/// A value of -1 means no port has been set.
		/// </summary>
		public int Port { get; set; } = -1;
		public string User { get; set; } = string.Empty;
		public string Password { get; set; } = string.Empty;
		public string PasswordEncrypted { get; set; } = string.Empty;
		public string Domain { get; set; } = string.Empty;
		public string ScriptAddress { get; set; } = string.Empty;

		public EProxySettings()
		{
		}

		/// <summary>
		/// Copies all nine properties, Active included, from proxyConfig; a null proxyConfig
		/// throws.
		/// </summary>
		public EProxySettings(EProxySettings proxyConfig)
		{
			Active = proxyConfig.Active;
			UseSystemProxy = proxyConfig.UseSystemProxy;
			Address = proxyConfig.Address;
			Port = proxyConfig.Port;
			User = proxyConfig.User;
			Password = proxyConfig.Password;
			PasswordEncrypted = proxyConfig.PasswordEncrypted;
			Domain = proxyConfig.Domain;
			ScriptAddress = proxyConfig.ScriptAddress;
		}


		public bool Active { get; set; }
	}
}
