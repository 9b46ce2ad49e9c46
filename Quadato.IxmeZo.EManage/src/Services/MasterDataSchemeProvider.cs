/*
 * Reads master-data path schemes from the settings tree under USER.ModalDialogs.PathsScheme. Every
 * scheme node is turned into a MasterDataSchemeInfo holding its name, description, read-only flag
 * and a category-to-path-variable dictionary. That dictionary is read from the node's Data subnode
 * using the fixed setting-name table. GetAll lists every scheme node. GetScheme returns the first
 * scheme whose name matches, and GetDefault reads the Standard node directly.
 */
using Quadato.DorvaLix.Base;
using Quadato.IxmeZo.EManage.Interfaces;
using Quadato.IxmeZo.EManage.Models;
using Quadato.IxmeZo.EManage.Models.MasterData;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;

namespace Quadato.IxmeZo.EManage.Services
{
    public class MasterDataSchemeProvider : IMasterDataSchemeProvider
    {
        /// <summary>
        /// Each setting name under a scheme's Data node yields one dictionary entry for its
        /// category. Any category missing from this table is never read from settings.
        /// </summary>
        private readonly Dictionary<string, MasterDataPath> SettingToMdPath = new Dictionary<string, MasterDataPath>()
        {
            {"Articles", MasterDataPath.MD_PARTS },
            {"DXFDWG", MasterDataPath.MD_DXFDWG },
            {"ExternalDocuments", MasterDataPath.MD_DOCUMENTS },
            {"FctDefs", MasterDataPath.MD_FCTDEFS },
            {"Forms", MasterDataPath.MD_FORMS },
            {"Frames", MasterDataPath.MD_FRAMES },
            {"Images", MasterDataPath.MD_IMG },
            {"Macros", MasterDataPath.MD_MACROS },
            {"MechanicalModels", MasterDataPath.MD_MECHANICALMODELS },
            {"Projects", MasterDataPath.MD_PROJECTS },
            {"Scheme", MasterDataPath.MD_SCHEME },
            {"Scripts", MasterDataPath.MD_SCRIPTS },
            {"Symbols", MasterDataPath.MD_SYMBOLS },
            {"Templates", MasterDataPath.MD_TEMPLATES },
            {"Translations", MasterDataPath.MD_TRANSLATE },
            {"XML", MasterDataPath.MD_XML },
        };

        public List<MasterDataSchemeInfo> GetAll()
        {
            List<MasterDataSchemeInfo> all = new List<MasterDataSchemeInfo>();
            var masterPathScheme = new SettingNode("USER.ModalDialogs.PathsScheme");
            StringCollection schemesStrCollection = new StringCollection();
            masterPathScheme.GetListOfNodes(ref schemesStrCollection, true);
            foreach (var str in schemesStrCollection)
            {
                all.Add(GetSchemeInfosFromSetting(new SettingNode(str)));
            }
            return all;
        }

        public MasterDataSchemeInfo GetScheme(string schemeName)
        {
            var masterPathScheme = new SettingNode("USER.ModalDialogs.PathsScheme");
            StringCollection schemesStrCollection = new StringCollection();
            masterPathScheme.GetListOfNodes(ref schemesStrCollection, true);
            foreach (var str in schemesStrCollection)
            {
                MasterDataSchemeInfo mdinfo = GetSchemeInfosFromSetting(new SettingNode(str));
                // Compares only the index-0 string of the name with ordinary string equality. If
                // no scheme matches, the method returns null.
                if (mdinfo.Name.GetString(0) == schemeName)
                {
                    // The scheme is read from settings a second time from the same node, not taken
                    // from mdinfo.
                    return GetSchemeInfosFromSetting(new SettingNode(str));
                }
            }
            return null;
        }

        public MasterDataSchemeInfo GetDefault()
        {
            SettingNode node = new SettingNode("USER.ModalDialogs.PathsScheme.Standard");
            return GetSchemeInfosFromSetting(node);
        }


        private MasterDataSchemeInfo GetSchemeInfosFromSetting(SettingNode node)
        {
            MultiLangString schemeName = node.GetMultiLangStringSetting("Name", 0);
            MultiLangString desc = node.GetMultiLangStringSetting("Description", 0);
            bool readOnly = node.GetBoolSetting("ReadOnly", 0);
            // The path-variable dictionary is built from a child node path derived from this
            // scheme's own node path.
            Dictionary<MasterDataPath, string> pathDict = GetSchemeData(node.GetNodePath() + ".Data<");
            return new MasterDataSchemeInfo(schemeName, desc, readOnly, pathDict);
        }

        private Dictionary<MasterDataPath, string> GetSchemeData(string settingsPath)
        {
            Dictionary<MasterDataPath, string> results = new Dictionary<MasterDataPath, string>();

            var settingsNode = new SettingNode(settingsPath);
            foreach (var setting in SettingToMdPath.Keys)
            {
                MasterDataPath mdPath = SettingToMdPath[setting];
                // Guards against two setting names that map to the same category. The first one
                // read wins.
                if (results.ContainsKey(mdPath)) { continue; }
                try
                {
                    string mdPathVar = settingsNode.GetStringSetting(setting, 0);
                    results.Add(mdPath, mdPathVar);
                }
                catch (Exception)
                {
                    EplAssert ass = new EplAssert();
                    ass.Assert(false, $"Could no get StringSetting {setting} in {settingsPath}");
                }
            }
            return results;
        }
    }
}
