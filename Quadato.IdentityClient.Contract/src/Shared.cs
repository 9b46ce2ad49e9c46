/*
 * Resolves two install directories on first use and caches them in static fields, recomputing
 * while the cached value is blank. Both read the registry ProgramRoot value under the License
 * InstallInfo Directories key, defaulting to Program Files\QUADATO\Common\License\, and
 * IdentityClientProgramRoot appends IdentityClient\. Exceptions are swallowed, keeping whatever
 * value was set before the failure.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Quadato.IdentityClient
{
	public class Shared
	{
		private static string _identityClientProgramRoot = string.Empty;
		public static string IdentityClientProgramRoot
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_identityClientProgramRoot))
				{
					try
					{
						var defaultProgramRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"QUADATO\Common\License\");
						_identityClientProgramRoot = defaultProgramRoot;

						if ((Registry.LocalMachine.OpenSubKey(@"SOFTWARE\QUADATO\License\InstallInfo\Directories") != null) &&
							(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\QUADATO\License\InstallInfo\Directories").GetValue("ProgramRoot") != null))
						{
							_identityClientProgramRoot = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\QUADATO\License\InstallInfo\Directories").GetValue("ProgramRoot").ToString();
						}

						_identityClientProgramRoot += @"IdentityClient\";
					}
					catch (Exception)
					{
					}
				}

				return _identityClientProgramRoot;
			}
		}


		public static string _licenseProgramRoot = string.Empty;
		public static string LicenseProgramRoot
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_licenseProgramRoot))
				{
					try
					{
						string pathDefault = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"QUADATO\Common\License\");
						// Registry.GetValue returns the default when the value is missing but null
						// when the key is missing, and "as string" gives null for a non-string
						// value; a null cache is recomputed on the next read.
						_licenseProgramRoot = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\QUADATO\License\InstallInfo\Directories", "ProgramRoot", pathDefault) as string;
					}
					catch (Exception)
					{
					}
				}

				return _licenseProgramRoot;
			}
		}
	}
}
