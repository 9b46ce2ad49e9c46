/*
 * Adds the content hash and import mode that importable packages carry.
 */
using static Quadato.DorvaLix.MasterData.MDPartsManagement;

namespace Quadato.IxmeZo.EDPCloud.Model
{
    public interface IImportPackage : IPackage
    {
        string Hash { get; set; }

        ImportMode ImportMode { get; set; }
    }
}
