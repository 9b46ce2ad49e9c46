/*
 * Static helpers over the platform's license and settings stores. IsLicensed gates each action in
 * this namespace on the e-stock search license option. GetLinkedCollection reads the user's
 * database name setting, then searches an indexed company setting of "database|collection" entries
 * for the entry that names that database and returns its collection id.
 */
using System;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.ApplicationFramework;

namespace Quadato.IxmeZo.CPMSWebView
{
    class PlatformHelperService
    {
        private static readonly string LinkedToCollectionSettingPath = "COMPANY.PartsManagementGui.LinkedToCollection";
        private static readonly string PartDataBaseSettingPath = "USER.PartsManagementGui.Database";

        public static bool IsLicensed()
        {
          License license = new License();
          return license.HasOption(LicenseOptions.LO_REST_E_STOCK_SEARCH);

      }

      /// <summary>
      /// Checks only the distance between the first and last '/': it must be one more than the
      /// length of a Guid's text, which is 36 for Guid.Empty, so exactly 36 characters must lie
      /// between them. No check is made on those characters, and a string with no '/' gives 0 and
      /// fails.
      /// </summary>
      public static bool IsValidEStockId(string eStockId)
        {
            Guid guid = Guid.Empty;
            int stringlen = guid.ToString().Length;

            int idx = eStockId.IndexOf('/');
            int lastIdx = eStockId.LastIndexOf('/');

            if ((lastIdx - idx) == stringlen + 1)
            {
                return true;
            }
            return false;
        }

        public PlatformHelperService ( )
        {

        }

        public static string GetDataBaseName()
        {
            Settings settings = new Settings();
            string strDataBase = settings.GetStringSetting(PartDataBaseSettingPath, 0);
            return strDataBase;
        }
        /// <summary>
        /// index is set to 0 only when the setting exists, and it is left at the matching entry.
        /// Example: database "Parts" with entries "Other|1" and "Parts|7" gives index 1 and returns
        /// "7". An entry with no '|' after its first character ends the search with an empty
        /// result. An exception while reading an entry is caught and also leaves the result empty.
        /// </summary>
        public static string GetLinkedCollection(ref int index)
        {
            string colId = string.Empty;
            Settings settings = new Settings();
            string dataBaseName = settings.GetStringSetting(PartDataBaseSettingPath, 0);

            if (settings.ExistSetting(LinkedToCollectionSettingPath))
            { 
                bool found = false;
                index = 0;
                try
                {
                    do
                    {
                        string linkedToCollection = settings.GetStringSetting(LinkedToCollectionSettingPath, index);
                        int divindex = linkedToCollection.IndexOf("|");
                        if (divindex > 0)
                        {
                            if (linkedToCollection.Substring(0, divindex) == dataBaseName)
                            {
                                colId = linkedToCollection.Substring(divindex + 1);
                                found = true;
                            }
                            else
                            {
                                ++index;
                            }
                        }
                        else
                        {
                            found = true;
                        }
                    }
                    while (!found);
                }
                catch (Exception)
                {
                }
            }
            return colId;
        }
    }
}
