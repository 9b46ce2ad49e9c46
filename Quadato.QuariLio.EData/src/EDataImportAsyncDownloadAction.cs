/*
 * Runs a portal import for a manifest that the caller places in the context parameter block under
 * "Manifest". The portal base URL comes from the settings. The "Silent" parameter selects silent
 * mode, and the import's own boolean result becomes the action result.
 */
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using LorroVo.Utils;
using System;

namespace Quadato.QuariLio.EData
{
    class EDataImportAsyncDownloadAction : IEplAction
    {
        public bool Execute(ActionCallingContext oActionCallingContext)
        {
            try
            {
                ContextParameterBlock contextParameter = oActionCallingContext.GetContextParameter();
                // A missing block, or a "Manifest" entry of another type, ends with false and
                // without an ErrorMessage.
                if (contextParameter == null)
                {
                    return false;
                }

                object manifestObj = null;
                contextParameter.Get("Manifest", ref manifestObj);
                Manifest manifest = manifestObj as Manifest;
                if (manifest == null)
                {
                    return false;
                }

                string sSilent = string.Empty;
                oActionCallingContext.GetParameter("Silent", ref sSilent);
                // Only the exact string "1" turns silent mode on. A missing parameter keeps the
                // empty default and means not silent.
                bool bSilent = sSilent == "1";               

                EDataPortalProxy pEDataPortalProxy = new EDataPortalProxy(new Settings().GetStringSetting(SettingsPaths.SETTING_BASEURL));                               

                // The manifest is passed by ref, so the caller's variable may be replaced with the
                // manifest the import ends up with.
                return pEDataPortalProxy.handleImportRequest(string.Empty, ref manifest, string.Empty, bSilent, false, true);
            }
            catch (Exception ex)
            {
                // Any exception, including one from the import, is reported as the raw exception
                // message together with false.
                oActionCallingContext.AddParameter("ErrorMessage", ex.Message);
                return false;
            }           
        }

        public void GetActionProperties(ref ActionProperties actionProperties)
        {
        }

        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            // Registers under the class name, "EDataImportAsyncDownloadAction".
            Name = GetType().Name;
            Ordinal = 20;
            return true;
        }
    }
}
