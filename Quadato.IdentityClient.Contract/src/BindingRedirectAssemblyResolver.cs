/*
 * While an instance lives, it hooks the current AppDomain's AssemblyResolve event so assemblies
 * the runtime cannot find are loaded from product folders, and disposing it unhooks the handler.
 * Names ending in "resources" are looked up under LicenseProgramRoot in a culture subfolder, and
 * other names under IdentityClientProgramRoot and then beside the executing assembly.
 */
using System;
using System.IO;
using System.Reflection;

namespace Quadato.IdentityClient
{
	public class BindingRedirectAssemblyResolver : IDisposable
	{
		public BindingRedirectAssemblyResolver()
		{
			AppDomain.CurrentDomain.AssemblyResolve += CurrentDomainAssemblyResolve;
		}

		//! IDisposable

		void IDisposable.Dispose()
		{
			AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomainAssemblyResolve;
		}

		private Assembly CurrentDomainAssemblyResolve(object sender, ResolveEventArgs args)
		{
			AssemblyName assemblyName = new AssemblyName(args.Name);

			string pathFile;
			if (assemblyName.Name.EndsWith("resources", StringComparison.OrdinalIgnoreCase))
			{
				pathFile = Path.Combine(Shared.LicenseProgramRoot, assemblyName.CultureName, assemblyName.Name + ".dll");
			}
			else
			{
				pathFile = System.IO.Path.Combine(Shared.IdentityClientProgramRoot, assemblyName.Name + ".dll");
				if (!File.Exists(pathFile))
				{
					pathFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty, assemblyName.Name + ".dll");
				}
			}

			if (File.Exists(pathFile))
			{
				return Assembly.LoadFrom(pathFile);
			}

			// Returning null lets the runtime's resolution fail as it would have without the
			// handler.
			return null;
		}
	}
}
