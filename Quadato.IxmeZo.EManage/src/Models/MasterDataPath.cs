/*
 * Kinds of master data folders; values count up from 0 in declared order, so inserting a member
 * shifts the numbers after it.
 */
namespace Quadato.IxmeZo.EManage.Models
{
    public enum MasterDataPath
    {
        MD_DOCUMENTS,
        MD_DXFDWG,
        MD_FCTDEFS,
        MD_FORMS,
        MD_FRAMES,
        MD_IMG,
        MD_MACROS,
        MD_MECHANICALMODELS,
        MD_PARTS,
        MD_PROJECTS,
        MD_SCHEME,
        MD_SCRIPTS,
        MD_SYMBOLS,
        MD_TEMPLATES,
        MD_TRANSLATE,
        MD_XML,
    }
}
