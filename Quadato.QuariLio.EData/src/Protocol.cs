/*
 * Holds the client protocol version (major 1, minor 1) and turns it into text and a CGI parameter
 * for the portal links. It also builds item-get locator links, with the locator and part number
 * URL-encoded.
 */
using System;
using System.Web;
using Quadato.DorvaLix.Base;

namespace Quadato.QuariLio.EData
{
    class Protocol
    {
        private static int mClientProtocolMajor = 1;
        private static int mClientProtocolMinor = 1;

        public static int Major
        {
            get { return mClientProtocolMajor; }
        }

        public static int Minor
        {
            get { return mClientProtocolMinor; }
        }

        public static string Version
        {
            get { return Major.ToString() + "." + Minor.ToString(); }
        }

        public static string VersionAsCgiParameter
        {
            // With the current fields this gives "edpp=1.1".
            get { return "edpp=" + Version; }
        }

        public static string LocalDataportalVersionParameter
        {
            get { return "ldv"; }
        }

        public static string createLocatorLink(string sItemLocator, string sItemType, string sSession, string partnr)
        {
            // The locator and the part number are URL-encoded, but the item type and the session
            // are appended as they are.
            string locator = HttpUtility.UrlEncode(sItemLocator);
            // This base URL comes from its own setting key, not from
            // SettingsPaths.SETTING_BASEURL, which the DataPortalUtils links use.
            string baseUrl = new Settings().GetStringSetting("USER.QuariLio.EData.DataPortalEpulse", 0);
            return baseUrl + "portal.php?action=item-get&locator=" + locator
                + "&partnr=" + HttpUtility.UrlEncode(partnr)
                + "&type=" + sItemType
                + "&" + VersionAsCgiParameter
                + "&PHPSESSID=" + sSession;
        }
    }
}
