using Quadato.EC.Contracts.Common;
using Quadato.ECBridge;

namespace Quadato.IxmeZo.EC
{
    internal partial class ECAddIn
    {
        /// <summary>
        /// The extension is started only when the host licenses its module.
        /// </summary>
        private static bool CheckLicenceAvailability()
        {
            return XEcLicenseManager.Instance.CheckModuleLicense(EModuleType.Cogineer);
        }
    }
}
