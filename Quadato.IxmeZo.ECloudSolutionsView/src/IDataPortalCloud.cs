/*
 * Declares two read-only flags reporting data portal license availability.
 */
namespace Quadato.IxmeZo.ECloudSolutionsView
{
    public interface IDataPortalCloud
    {
        bool IsDataPortalLicenseAvailable { get; }
        bool IsDataPortalProfLicenseAvailable { get; }

    }
}
