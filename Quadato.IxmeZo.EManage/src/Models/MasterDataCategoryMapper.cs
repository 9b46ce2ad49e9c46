/*
 * Converts master data paths to the service's category type strings and back, using two switches
 * that must be kept in step.
 */
namespace Quadato.IxmeZo.EManage.Models
{
    public static class MasterDataCategoryMapper
    {
        /// <summary>
        /// Returns string.Empty for any value without a case, including MD_PROJECTS.
        /// </summary>
        public static string ConvertMasterDataPathToPssCategoryType(MasterDataPath masterDataPath)
        {
            switch (masterDataPath)
            {
                case MasterDataPath.MD_DOCUMENTS:
                    return "Documents";
                case MasterDataPath.MD_DXFDWG:
                    return "DWG_DXF";
                case MasterDataPath.MD_FCTDEFS:
                    return "FunctionDefinition";
                case MasterDataPath.MD_FORMS:
                    return "Forms";
                case MasterDataPath.MD_FRAMES:
                    return "PlotFrames";
                case MasterDataPath.MD_IMG:
                    return "Images";
                case MasterDataPath.MD_MACROS:
                    return "Macros";
                case MasterDataPath.MD_MECHANICALMODELS:
                    return "MechanicalModels";
                case MasterDataPath.MD_PARTS:
                    return "Parts";
                case MasterDataPath.MD_SCHEME:
                    return "Schemes";
                case MasterDataPath.MD_SCRIPTS:
                    return "Scripts";
                case MasterDataPath.MD_SYMBOLS:
                    return "Symbols";
                case MasterDataPath.MD_TEMPLATES:
                    return "Templates";
                case MasterDataPath.MD_TRANSLATE:
                    return "Translations";
                case MasterDataPath.MD_XML:
                    return "XML";
                // Reached by MD_PROJECTS and by any number cast to the enum that has no named
                // member.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Reverse of the first method; the match is exact and case-sensitive, so "parts" gives
        /// null, not MD_PARTS.
        /// </summary>
        public static MasterDataPath? ConvertPssCategoryTypeToMasterDataPath(string categoryType)
        {
            // A null string also falls through to default and returns null.
            switch (categoryType)
            {
                case "Documents":
                    return MasterDataPath.MD_DOCUMENTS;
                case "DWG_DXF":
                    return MasterDataPath.MD_DXFDWG;
                case "FunctionDefinition":
                    return MasterDataPath.MD_FCTDEFS;
                case "Forms":
                    return MasterDataPath.MD_FORMS;
                case "PlotFrames":
                    return MasterDataPath.MD_FRAMES;
                case "Images":
                    return MasterDataPath.MD_IMG;
                case "Macros":
                    return MasterDataPath.MD_MACROS;
                case "MechanicalModels":
                    return MasterDataPath.MD_MECHANICALMODELS;
                case "Parts":
                    return MasterDataPath.MD_PARTS;
                case "Schemes":
                    return MasterDataPath.MD_SCHEME;
                case "Scripts":
                    return MasterDataPath.MD_SCRIPTS;
                case "Symbols":
                    return MasterDataPath.MD_SYMBOLS;
                case "Templates":
                    return MasterDataPath.MD_TEMPLATES;
                case "Translations":
                    return MasterDataPath.MD_TRANSLATE;
                case "XML":
                    return MasterDataPath.MD_XML;
                // Unknown strings give null instead of a guessed path, so callers can skip
                // unmapped service categories.
                default:
                    return null;
            }
        }
    }
}
