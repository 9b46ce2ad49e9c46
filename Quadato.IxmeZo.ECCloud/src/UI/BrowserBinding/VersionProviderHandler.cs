/*
 * Reports two versions to the browser: a fixed add-in version string, and the file version stored
 * in this assembly's DLL.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Quadato.IxmeZo.ECCloud.UI.BrowserBinding
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class VersionProviderHandler
    {
        public String GetAddInVersion()
        {
            return "1.4.0";
        }

        public String GetAddInDllVersion()
        {
            // FileVersionInfo reads the version resource of the file at the assembly's location,
            // so it reflects the built DLL rather than the fixed string above.
            var versionInfo = FileVersionInfo.GetVersionInfo(typeof(VersionProviderHandler).Assembly.Location);
            return versionInfo.FileVersion;
        }
    }
}
