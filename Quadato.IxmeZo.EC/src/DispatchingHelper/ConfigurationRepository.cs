/*
 * Each call blocks on Dispatcher.Invoke while XEcTConfigurationRepository does the work on the
 * dispatcher's thread. Return values are written to a local inside the delegate and read after
 * Invoke returns.
 */
using System;
using System.Windows.Threading;
using Quadato.EC.Contracts.KeyValue;
using Eplan.ECBridge;

namespace Quadato.IxmeZo.EC.DispatchingHelper
{
    /// <summary>
    /// Wrapper proxy for <see cref="IConfigurationRepository"/> using <see cref="Dispatcher"/> to execute all calls in Eplan ui thread.
    /// </summary>
    internal class ConfigurationRepository : IConfigurationRepository, IDisposable
    {
        #region Attributes

        private IConfigurationRepository _providerImplementation;
        private readonly Dispatcher _dispatcher;

        #endregion

        #region Events / Constructors

        public ConfigurationRepository(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
            _providerImplementation = new XEcTConfigurationRepository();
        }

        #endregion

        #region Methods

        public void StoreConfiguration(string storageProjectName, byte[] configurationData)
        {
            _dispatcher.Invoke(() =>
            {
                _providerImplementation.StoreConfiguration(storageProjectName, configurationData);
            });
        }

        public byte[] GetConfigurationDataOrNull(string storageProjectName)
        {
            byte[] result = null;
            _dispatcher.Invoke(() => result = _providerImplementation.GetConfigurationDataOrNull(storageProjectName));
            return result;
        }

        /// <summary>
        /// The inner repository is disposed only if it implements IDisposable, and it is then
        /// dropped, so later calls have no implementation to forward to.
        /// </summary>
        public void Dispose()
        {
            (_providerImplementation as IDisposable)?.Dispose();
            _providerImplementation = null;
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
