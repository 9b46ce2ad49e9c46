/*
 * Installed products of the maker, read from the uninstall entries of the registry: the 64-bit
 * view gives the x64 products, the WOW6432Node view the Win32 ones. Each entry is returned as
 * { ProductCode, Name, Version, TargetSystem, LanguageId }.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Microsoft.Win32;

namespace eDownloadManager
{
    public static class Products
    {
        /// <summary>
        /// Returned by both Installed overloads and InstalledProductCode when nothing matches. It
        /// has only two '|'-separated fields, while a match returns three (code|version|target), so
        /// a caller that splits the result sees a different field count.
        /// </summary>
        private const string NOT_INSTALLED = "{00000000-0000-0000-0000-000000000000}|0.0.0.0";
        /// <summary>
        /// Each row pairs an uninstall subkey path with the target-system tag stored in every
        /// result from it. Both paths are opened from the 64-bit registry view, so the second row
        /// reaches the 32-bit entries through WOW6432Node explicitly.
        /// </summary>
        private static readonly string[,] m_saUninstallKeys = new string[,]
        {
            { @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", DownloadItem.TARGET_SYSTEM_X64 },
            { @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall", DownloadItem.TARGET_SYSTEM_WIN32 }
        };

        /// <summary>
        /// Reads the registry anew on every call. Rows come back in key order, x64 entries first,
        /// then Win32. A product listed under both keys appears twice, differing only in the tag.
        /// Fields are { code, DisplayName, DisplayVersion, tag, Language }.
        /// </summary>
        public static List<string[]> GetInstalledProducts()
        {
            List<string[]> lProducts = new List<string[]>();
            using (RegistryKey rkRoot = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                for (int i = 0; i < m_saUninstallKeys.GetLength(0); i++)
                {
                    using (RegistryKey rkUninstall = rkRoot.OpenSubKey(m_saUninstallKeys[i, 0]))
                    {
                        // An uninstall key that does not exist is skipped instead of failing the
                        // whole scan.
                        if (rkUninstall == null)
                            continue;
                        foreach (string sCode in rkUninstall.GetSubKeyNames())
                        {
                            using (RegistryKey rkProduct = rkUninstall.OpenSubKey(sCode))
                            {
                                // A missing value falls back to string.Empty through GetValue's
                                // default, so the StartsWith checks and the result fields never
                                // see null.
                                string sPublisher = Convert.ToString(rkProduct.GetValue("Publisher", string.Empty));
                                // Keeps only subkeys named like a braced product code whose
                                // Publisher starts with the fixed prefix, compared
                                // case-insensitively.
                                if (!sCode.StartsWith("{") || !sPublisher.StartsWith("QUADATO", StringComparison.OrdinalIgnoreCase))
                                    continue;
                                lProducts.Add(new string[] { sCode, Convert.ToString(rkProduct.GetValue("DisplayName", string.Empty)),
                                    Convert.ToString(rkProduct.GetValue("DisplayVersion", string.Empty)), m_saUninstallKeys[i, 1],
                                    Convert.ToString(rkProduct.GetValue("Language", string.Empty)) });
                            }
                        }
                    }
                }
            }
            return lProducts;
        }

        public static StringCollection GetInstalledInfos()
        {
            StringCollection scInfos = new StringCollection();
            foreach (string[] saProduct in GetInstalledProducts())
            {
                string sInfo = string.Format("{0}|{1}", MainVersion(saProduct[2]), saProduct[3]);
                if (!scInfos.Contains(sInfo))
                    scInfos.Add(sInfo);
            }
            return scInfos;
        }

        /// <summary>
        /// Like GetInstalledInfos, but drops the target system. A version installed as both x64 and
        /// Win32 is listed once.
        /// </summary>
        public static StringCollection GetInstalledVersions()
        {
            StringCollection scVersions = new StringCollection();
            foreach (string[] saProduct in GetInstalledProducts())
                if (!scVersions.Contains(MainVersion(saProduct[2])))
                    scVersions.Add(MainVersion(saProduct[2]));
            return scVersions;
        }

        /// <summary>
        /// Any target system matches. Because x64 rows come first, an x64 install wins over a Win32
        /// one of the same name.
        /// </summary>
        public static string Installed(string sName)
        {
            return Installed(sName, null);
        }

        public static string Installed(string sName, string sTargetSystem)
        {
            foreach (string[] saProduct in GetInstalledProducts())
                if (saProduct[1].Equals(sName, StringComparison.OrdinalIgnoreCase) && (sTargetSystem == null || saProduct[3].Equals(sTargetSystem)))
                    return string.Format("{0}|{1}|{2}", saProduct[0], saProduct[2], saProduct[3]);
            return NOT_INSTALLED;
        }

        public static string InstalledProductCode(string sProductCode)
        {
            foreach (string[] saProduct in GetInstalledProducts())
                if (saProduct[0].Equals(sProductCode, StringComparison.OrdinalIgnoreCase))
                    return string.Format("{0}|{1}|{2}", saProduct[0], saProduct[2], saProduct[3]);
            return NOT_INSTALLED;
        }

        /// <summary>
        /// Versions are equal when they agree in every part that both of them have ("2.9.4" equals "2.9.4.1234").
        /// </summary>
        public static bool IsEqual(string sVersion1, string sVersion2)
        {
            string[] saVersion1 = sVersion1.Split('.');
            string[] saVersion2 = sVersion2.Split('.');
            // Only the shorter length is compared, and parts are compared as trimmed text. "2.9"
            // vs "2.10.1" fails on the second part, while "2.9.4" vs "2.9.04" is unequal even
            // though the numbers match.
            for (int i = 0; i < Math.Min(saVersion1.Length, saVersion2.Length); i++)
                if (!saVersion1[i].Trim().Equals(saVersion2[i].Trim()))
                    return false;
            return true;
        }

        private static string MainVersion(string sVersion)
        {
            string[] saVersion = sVersion.Split('.');
            // Cuts to the first three parts: "2.9.4.1234" gives "2.9.4". Versions with three or
            // fewer parts come back unchanged.
            return saVersion.Length > 3 ? string.Join(".", saVersion, 0, 3) : sVersion;
        }
    }
}
