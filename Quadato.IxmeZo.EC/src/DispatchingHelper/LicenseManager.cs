/*
 * Answers module licence questions on the dispatcher's thread, with each check marshalled through
 * a blocking Invoke. For Personalization and WebCollaboration, the answer first depends on whether
 * their mapped base module's licence is in use. Every other module goes straight to the
 * XEcTLicenseManager instance.
 */
using System;
using System.Windows.Threading;
using Quadato.EC.Contracts.Common;
using Eplan.ECBridge;


namespace Quadato.IxmeZo.EC.DispatchingHelper
{
    internal class LicenseManager : ILicenseManager, IDisposable
    {
        #region Attributes
        
        private ILicenseManager _providerImplementation;
        private readonly Dispatcher _dispatcher;

        #endregion

        #region Events / Constructors

        public LicenseManager(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
            _providerImplementation = new XEcTLicenseManager();
        }

        #endregion
        
        #region Methods

        public bool CheckModuleLicense(EModuleType moduleType)
        {
            var result = false;
            // Invoke blocks until the check has run, so result holds its answer when it is
            // returned.
            _dispatcher.Invoke(() => result = CheckLicenseInternal(moduleType));
            return result;
        }

        public void Dispose()
        {
            (_providerImplementation as IDisposable)?.Dispose();
            _providerImplementation = null;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The Classic-Edition-licensed users have to be also allowed members of Collaboration (Work-web) and Personalization access.
        /// </summary>
        /// <param name="moduleType">The base module type, the LicensCheck based on.</param>
        /// <returns>true if base module is licensed and LicCheck is true, else other value</returns>
        private bool CheckLicenseInternal(EModuleType moduleType)
        {
            var baseModuleType = GetBaseModuleType(moduleType);
            // Example: Personalization maps to Base. If Base is in use, the answer is
            // IsLicenseUsed(Personalization); otherwise the instance check decides. Modules
            // without a mapping equal their base and always take the instance check.
            return (baseModuleType != moduleType && XEcTLicenseManager.IsLicenseUsed(baseModuleType)) ?
                        XEcTLicenseManager.IsLicenseUsed(moduleType) :          //previous or current edition function is used for authorization
                        _providerImplementation.CheckModuleLicense(moduleType); //current edition function based access is used for authorization
        }

        /// <summary>
        /// Calculate the base module license
        /// </summary>
        /// <param name="moduleType"></param>
        /// <returns></returns>
        private EModuleType GetBaseModuleType(EModuleType moduleType)
        {
            switch (moduleType)
            {
                case  EModuleType.Personalization:
                    return EModuleType.Base;
                case EModuleType.WebCollaboration:
                    return EModuleType.CompleteEditorSolutionL2PlusE3Mediaplus;
                default:
                    return moduleType;
            }
        }
        #endregion
    }
}
