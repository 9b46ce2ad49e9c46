/*
 * Finds where the extension is installed from station settings, builds the online help URL, loads
 * assemblies from the extension's bin folder and calls their static methods by reflection.
 * GetAddonPath maps an add-on type to its name and finds that name's index in the APPMODIFIER
 * list. It then reads the path with the same index from the add-on path list. Failed lookups give
 * an empty string, null or false instead of throwing; only an undefined AddonType throws.
 */
using System;
using System.IO;
using System.Reflection;
using Quadato.DorvaLix.ApplicationFramework.Internal;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.System;

namespace Quadato.IxmeZo.EC
{
    public static class Utility
    {
        public enum AddonType
        {
            Cogineer,
            CogineerCloud
        }

        /// <summary>
        /// Indexed in parallel with the APPMODIFIER name list that FindAddon searches.
        /// </summary>
        private const string SSetDialogAddOnPath = "STATION.SYSTEM.PATH.ADDONS";

        public static string GetAddonPath(AddonType addon)
        {
            Settings settings = new Settings();
            string dir = null;
            int addonIndex = FindAddon(GetAddonName(addon), settings);
            if (addonIndex >= 0)
            {
                // get index of path containing install.xml
                string path = settings.GetStringSetting(SSetDialogAddOnPath, addonIndex);
                // Only a path that ends in install.xml, in any letter case, yields a directory;
                // any other path gives an empty result.
                if (path.EndsWith("install.xml", StringComparison.CurrentCultureIgnoreCase))
                {
                    DirectoryInfo dirInfo = Directory.GetParent(path);  // contains install.xml; use parent as base directory for subdirs
                    string parentName = dirInfo.FullName;
                    // For ...\Ext\CFG\install.xml, the parent ...\Ext\CFG ends in CFG, so ...\Ext
                    // is used. For ...\Ext\install.xml, the result is ...\Ext.
                    if (parentName.Length > 4 && parentName.EndsWith("CFG", StringComparison.CurrentCultureIgnoreCase))  // Cogineer Cloud
                    {
                        dir = dirInfo.Parent?.FullName;
                    }
                    else // Cogineer OnPremise
                    {
                        dir = parentName;
                    }
                }
            }
            
            // Never null: a missing add-on gives an empty string.
            return dir ?? "";
        }

        public static string GetAddonBinPath(AddonType addon)
        {
            string path = null;
            string dir = GetAddonPath(addon);
            if (string.IsNullOrEmpty(dir) == false)
            {
                path = Path.Combine(dir, "bin");
            }
            // Unlike GetAddonPath, this returns null when the add-on isn't found.
            return path;
        }

        public static string GetAddonUiPath(AddonType addon)
        {
            return GetAddonBinPath(addon);
        }

        public static int FindAddon(string nameToFind, Settings settings)
        {
            int number = -1;
            // Returns the index of the first exact, case-sensitive match, or -1 when the setting
            // is absent or no name matches.
            if (settings.ExistSetting("STATION.SYSTEM.PATH.ADDONS.APPMODIFIER"))
            {
                int chunk = settings.GetCountOfValues("STATION.SYSTEM.PATH.ADDONS.APPMODIFIER");
                for (int i = 0; i < chunk; i++)
                {
                    var path = settings.GetStringSetting("STATION.SYSTEM.PATH.ADDONS.APPMODIFIER", i);
                    if (path.Equals(nameToFind))
                    {
                        number = i;
                        break;
                    }
                }
            }
            return number;
        }

        public static string GetHelpUrl()
        {
            const string cogineerUrlPart = "/help/cogineer/2.6/";
            const string cogineerFileName = "/Cogineer_help.htm";

            var settings = new Settings();
            var sLanguage = settings.GetStringSetting("USER.SYSTEM.GUI.HELP_LANGUAGE", 0);
            // Joins the configured help base URL, a fixed path segment, the help language with
            // underscores turned into hyphens (en_US becomes en-US) and a fixed file name.
            var sUrl = settings.GetStringSetting("USER.SYSTEM.GUI.ONLINE_HELP_URL", 0) + cogineerUrlPart + sLanguage.Replace("_", "-") + cogineerFileName;
            return sUrl;
        }

        public static Assembly LoadCogineerAssembly(string assemblyname)
        {
            string assemblyPath = null;
            // Always looks in the bin folder of the AddonType.Cogineer entry, and null comes back
            // when that folder is unknown.
            string binDir = GetAddonBinPath(AddonType.Cogineer);
            if (string.IsNullOrEmpty(binDir) == false)
            {
                assemblyPath = Path.Combine(binDir, assemblyname);
            }
            if (assemblyPath != null)
                return SystemServices.LoadAssembly(assemblyPath);
            return null;
        }

        public static bool CallExternalCogineerAction(string method, string parameters, out string result)
        {
            const string serviceAssembly = "Quadato.EC.Services.dll";
            const string typename = "Quadato.EC.Services.Common.ExternalActions";
            Assembly globalAssembly = LoadCogineerAssembly(serviceAssembly);
            if (globalAssembly == null)
            {
                result = null;
                return false;
            }
            if (CallExternalMethod(globalAssembly, typename, method, parameters, out object oResult) == false)
            {
                result = null;
                return false;
            }
            // A method that returns something other than a string still counts as success, with a
            // null result.
            result = oResult as string;
            return true;
        }

        public static bool CallExternalMethod(Assembly assembly, string typename, string methodname, string parameters, out object result)
        {
            bool bResult = false;
            result = null;
            try
            {
                Type serviceType = assembly.GetType(typename);
                if (serviceType == null)
                {
                    return false;
                }
                // GetMethod finds a public method by name; overloads with that name throw
                // AmbiguousMatchException, which the catch turns into false.
                MethodInfo callMethod = serviceType.GetMethod(methodname);
                if (callMethod == null)
                {
                    return false;
                }
                // Methods with exactly one parameter get the string, and all others are invoked
                // without arguments. Invoke with a null target works only for static methods.
                if (callMethod.GetParameters().Length == 1)
                {
                    object[] parms = { parameters };
                    result = callMethod.Invoke(null, parms);
                }
                else
                {
                    result = callMethod.Invoke(null, null);
                }
                // Reached only if Invoke returned. Any exception from the lookup or from inside
                // the invoked method skips this line and leaves false.
                bResult = true;

            }
            catch (Exception)
            {
            }
            return bResult;

        }
        private static string GetAddonName(AddonType type)
        {
            switch (type)
            {
                case AddonType.Cogineer:
                    return "Cogineer";
                case AddonType.CogineerCloud:
                    return "CogineerCloud";
                default:
                    // An undefined enum value throws rather than falling back to a name.
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
    }
}
