using System.Runtime.InteropServices;

namespace Quadato.ObsaDex.WebView2WebControl.HostObjects
{
    /// <summary>
    /// Host object "eplWebControlInfo": tells page script which data-portal licences the host has.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class EplWebControlInfo
    {
        public static bool IsDataPortalLicenseAvailable { get; set; }
        public static bool IsDataPortalProfLicenseAvailable { get; set; }

        public bool DataPortalLicenseAvailable => IsDataPortalLicenseAvailable;
        public bool DataPortalProfLicenseAvailable => IsDataPortalProfLicenseAvailable;
    }
}
