/*
 * Forwards the web configurator's macro queries to XEcTMacroDataProvider. Each query runs
 * synchronously on the given dispatcher, and the method returns what the delegate captured.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Quadato.EC.Contracts.Macro;
using Eplan.ECBridge;


namespace Quadato.IxmeZo.EC.DispatchingHelper
{
    internal class MacroDataProvider : IMacroDataProvider, IDisposable
    {
        #region Attributes

        private XEcTMacroDataProvider _providerImplementation;
        private readonly Dispatcher _dispatcher;

        #endregion

        #region Events / Constructors

        public MacroDataProvider(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
            _providerImplementation = new XEcTMacroDataProvider();
        }

        #endregion

        #region Methods

        public string GetMacroBaseDir()
        {
            string result = null;
            _dispatcher.Invoke(() => result = _providerImplementation.GetMacroBaseDir());
            return result;
        }

        public List<PlaceholderData> GetPlaceholderData(VariantReference variant)
        {
            List<PlaceholderData> result = null;
            _dispatcher.Invoke(() => result = _providerImplementation.GetPlaceholderData(variant));
            return result;
        }

        public string GetChecksum(VariantReference variant)
        {
            string result = null;
            // Checksums are computed here with MacroChecksumCalc from the variant's macro file
            // name, not by the inner provider, so an unreadable file gives an empty string rather
            // than an error.
            _dispatcher.Invoke(() => result = MacroChecksumCalc.CalcMacroChecksum(variant.MacroReference.FileName));
            return result;
        }

        public VariantReference SelectVariant()
        {
            VariantReference result = null;
            _dispatcher.Invoke(() => result = _providerImplementation.SelectVariant());
            return result;
        }

        public void ShowPreview(VariantReference variant)
        {
            // Like the other calls, this returns only after the preview call has finished on the
            // dispatcher's thread.
            _dispatcher.Invoke(() => _providerImplementation.ShowPreview(variant));
        }

        /// <summary>
        /// The inner provider is disposed if it implements IDisposable and then dropped, so the
        /// wrapper must not be used afterwards.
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
