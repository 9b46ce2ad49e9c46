/*
 * Turns a MasterDataPath enum value into the placeholder text for that master data folder. The
 * placeholder is the member's own name inside "$(" and ")". The class holds no state, so one
 * instance can serve any number of lookups.
 */
namespace Quadato.IxmeZo.EManage.Services
{
    using Interfaces;
    using Models;

    public class MasterDataPathVariableMapper : IMasterDataTypeToPathVariableMapper
    {
        /// <summary>
        /// Each listed case returns its own name wrapped, so MD_PARTS gives "$(MD_PARTS)". A new
        /// enum member needs its own case here, or it falls through to the default.
        /// </summary>
        public string GetPathVariable(MasterDataPath masterDataType)
        {
            switch (masterDataType)
            {
                case MasterDataPath.MD_DOCUMENTS:
                    return "$(MD_DOCUMENTS)";

                case MasterDataPath.MD_DXFDWG:
                    return "$(MD_DXFDWG)";

                case MasterDataPath.MD_FCTDEFS:
                    return "$(MD_FCTDEFS)";

                case MasterDataPath.MD_FORMS:
                    return "$(MD_FORMS)";

                case MasterDataPath.MD_FRAMES:
                    return "$(MD_FRAMES)";

                case MasterDataPath.MD_IMG:
                    return "$(MD_IMG)";

                case MasterDataPath.MD_MACROS:
                    return "$(MD_MACROS)";

                case MasterDataPath.MD_MECHANICALMODELS:
                    return "$(MD_MECHANICALMODELS)";

                case MasterDataPath.MD_PARTS:
                    return "$(MD_PARTS)";

                case MasterDataPath.MD_PROJECTS:
                    return "$(MD_PROJECTS)";

                case MasterDataPath.MD_SCHEME:
                    return "$(MD_SCHEME)";

                case MasterDataPath.MD_SCRIPTS:
                    return "$(MD_SCRIPTS)";

                case MasterDataPath.MD_SYMBOLS:
                    return "$(MD_SYMBOLS)";

                case MasterDataPath.MD_TEMPLATES:
                    return "$(MD_TEMPLATES)";

                case MasterDataPath.MD_TRANSLATE:
                    return "$(MD_TRANSLATE)";

                case MasterDataPath.MD_XML:
                    return "$(MD_XML)";

                // A value with no case, such as an undefined number cast to the enum, yields an
                // empty string rather than an exception, so callers must check for empty.
                default:
                    return string.Empty;
            }
        }
    }
}
