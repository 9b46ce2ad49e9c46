/*
 * Holds two scheme name constants and looks up a scheme string by resource name in the assembly's
 * resources. If the lookup throws, the message is shown in an error box and an empty string is
 * returned.
 */
using Quadato.SOA.Utils;
using System;
using System.Text;
using System.Windows.Forms;
using System.Resources;
using LorroVo.Utils.Properties;

namespace LorroVo.Utils
{
    public class DataSourceScheme
    {
        public const String EDP_SCHEME = "EPLAN Data Portal";
        public const String EDP_SCHEME_INTERN = "EPLAN Data Portal (Intern)";

        public static String getSchemeAsStrFromRes(String resourceName)
        {
            // This empty default survives only when the lookup throws. ResourceManager.GetString
            // returns null for a name it does not know.
            String resString = "";
            try
            {
                resString = LorroVo.Utils.Properties.Resources.ResourceManager.GetString(resourceName);
            }
            catch (Exception ex)
            {
                EMessageBox.ShowError(null, ex.Message, Resources.ErrorTitle);
            }

            return resString;
        }
    }
}
