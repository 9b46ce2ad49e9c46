/*
 * Joins the import and part package contracts, adding no members of its own.
 */
namespace Quadato.IxmeZo.EDPCloud.Model
{
    public interface IInsertDevicePackage : IImportPackage, IPartPackage
    {
    }
}
