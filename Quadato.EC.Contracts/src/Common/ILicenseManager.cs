/*
 * Contract for asking whether a given module type is licensed.
 */
namespace Quadato.EC.Contracts.Common
{
    public interface ILicenseManager
    {
        bool CheckModuleLicense(EModuleType moduleType);
    }
}
