/*
 * Installed-product and patch look-ups for the package checks. Products come from Products (the
 * uninstall entries); the patches of a product are the ones Windows Installer registers under
 * Installer\UserData\S-1-5-18\Products\<packed product code>\Patches\<packed patch code>.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Microsoft.Win32;

namespace eDownloadManager
{
    public class Tools
    {
        private const string PRODUCTS_KEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\{0}\Patches";
        private static Tools m_instance = null;

        public static Tools Instance
        {
            get
            {
                if (m_instance == null)
                    m_instance = new Tools();
                return m_instance;
            }
        }

        /// <summary>
        /// Builds a fresh list on every read, which rescans the registry each time.
        /// </summary>
        public List<string> InstalledProducts
        {
            get
            {
                List<string> lProducts = new List<string>();
                foreach (string[] saProduct in Products.GetInstalledProducts())
                    lProducts.Add(string.Format("{0}|{1}", saProduct[0], saProduct[2]));
                return lProducts;
            }
        }

        public void CheckInstalledProducts(ref bool bProductFound, string sProductCode, string sVersion)
        {
            // Matches the full "code|DisplayVersion" text case-insensitively, so the version must
            // equal DisplayVersion exactly ("2.9.4" does not match "2.9.4.1234"). The ref flag is
            // overwritten, not or-ed.
            bProductFound = InstalledProducts.Exists(s => s.Equals(string.Format("{0}|{1}", sProductCode, sVersion), StringComparison.OrdinalIgnoreCase));
        }

        public static StringCollection getAllPatches(string sProductCode)
        {
            StringCollection scPatches = new StringCollection();
            using (RegistryKey rkPatches = OpenPatches(sProductCode))
                if (rkPatches != null)
                    foreach (string sPatch in rkPatches.GetSubKeyNames())
                        scPatches.Add(new Guid(Pack(sPatch)).ToString("B").ToUpper());
            return scPatches;
        }

        public static string PatchDisplayName(string sProductCode, string sPatchCode)
        {
            using (RegistryKey rkPatches = OpenPatches(sProductCode))
            using (RegistryKey rkPatch = rkPatches.OpenSubKey(Pack(sPatchCode)))
                return Convert.ToString(rkPatch.GetValue("DisplayName", sPatchCode));
        }

        /// <summary>
        /// Illegal in a Windows path; a package description (XML text) always has some of them.
        /// </summary>
        public static bool IllegalPath(string sPath)
        {
            return sPath.IndexOfAny(new char[] { '<', '>', '|', '"', '\0' }) >= 0;
        }

        private static RegistryKey OpenPatches(string sProductCode)
        {
            if (string.IsNullOrEmpty(sProductCode))
                return null;
            // Only the base key is disposed here. The returned subkey is a separate handle that
            // the caller must dispose.
            using (RegistryKey rkRoot = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                return rkRoot.OpenSubKey(string.Format(PRODUCTS_KEY, Pack(sProductCode)));
        }

        /// <summary>
        /// Windows Installer's packed form of a code; packing twice gives the code back.
        /// </summary>
        private static string Pack(string sCode)
        {
            // Example: {12345678-ABCD-EF01-2345-6789ABCDEF01} becomes
            // 87654321DCBA10FE32547698BADCFE10. The first 8, next 4 and next 4 digits are each
            // reversed, and every remaining pair is swapped.
            char[] caCode = sCode.Trim('{', '}').Replace("-", string.Empty).ToCharArray();
            Array.Reverse(caCode, 0, 8);
            Array.Reverse(caCode, 8, 4);
            Array.Reverse(caCode, 12, 4);
            for (int i = 16; i < caCode.Length; i += 2)
                Array.Reverse(caCode, i, 2);
            return new string(caCode);
        }
    }
}
