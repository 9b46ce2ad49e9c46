using System;
using System.IO;
using Microsoft.Win32;
using Quadato.IdentityClient;

namespace TestSupport
{
    /// <summary>
    /// The test process's homes under a root folder: the DPAPI keys and cache (XDG_CONFIG_HOME), the registry, and the
    /// identity-client folder named in it (034's files and the helper stand-in, copied from the test's output).
    /// </summary>
    static class IdentityClientFolder
    {
        public static void Prepare(string root)
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(root, "config"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(root, "registry"));
            // The helper program is started as <root>/IdentityClient\Quadato.IdentityClient.exe: Mono takes <root> as its
            // folder, so it is told where its assemblies are.
            Environment.SetEnvironmentVariable("MONO_PATH", Path.Combine(root, "IdentityClient"));
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\QUADATO\License\InstallInfo\Directories"))
                key.SetValue("ProgramRoot", root + Path.DirectorySeparatorChar);
            Directory.CreateDirectory(Shared.IdentityClientProgramRoot);
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
                if (file.EndsWith(".dll") || file.EndsWith(".exe") || file.EndsWith(".config"))
                    File.Copy(file, Shared.IdentityClientProgramRoot + Path.GetFileName(file));
        }
    }
}
