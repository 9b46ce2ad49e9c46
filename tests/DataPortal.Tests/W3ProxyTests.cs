/*
 * Checks that W3Version instances order by their version and that building a W3Proxy survives an
 * installed version registered under the product key. The registry test writes a Binaries mapping
 * and a Main start path for version 992.0 that point into a temporary folder holding an empty
 * start.exe. It deletes the whole product key in a finally block, whether or not the test passes.
 */
using System;
using System.IO;
using LorroVo.Utils;
using Microsoft.Win32;
using Quadato.SOA.Utils;
using Xunit;

namespace DataPortal.Tests
{
    /// <summary>028's launcher proxy over installed versions registered under HKLM (file-backed under Mono).</summary>
    public class W3ProxyTests
    {
        const string Product = @"SOFTWARE\Eplan\LORROVO\Other";

        static W3Version Version(string regVersion)
        {
            // The same string fills four of the arguments, so two instances built here differ only
            // in that string.
            return new W3Version(regVersion, regVersion, "start.exe", ".", regVersion, "start.exe", "CPM", regVersion);
        }

        [Fact]
        public void HigherVersionComparesGreater()
        {
            Assert.True(Version("991.0") > Version("990.0"));
            Assert.True(Version("990.0") < Version("991.0"));
        }

        [Fact]
        public void AnUnmappedProductWithValidBinariesDoesNotStopTheConstructor()
        {
            string bin = Path.Combine(Path.GetTempPath(), "w3-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(bin);
            File.WriteAllText(Path.Combine(bin, "start.exe"), "");
            try
            {
                using (var key = Registry.LocalMachine.CreateSubKey(Product + @"\992.0\InstallInfo\Directories"))
                    key.SetValue("Binaries", "$(BIN)=" + bin);
                using (var key = Registry.LocalMachine.CreateSubKey(Product + @"\992.0\SystemStartUp"))
                    key.SetValue("Main", Path.Combine(bin, "start.exe"));

                Assert.Null(Record.Exception(() => new W3Proxy(new ErroMan(new Options()))));
            }
            finally
            {
                // The false argument keeps the cleanup from throwing when the key is already
                // absent.
                Registry.LocalMachine.DeleteSubKeyTree(Product, false);
            }
        }
    }
}
