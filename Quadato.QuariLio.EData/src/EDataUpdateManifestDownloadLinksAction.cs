/*
 * Replaces the download link of every item in a manifest that the caller passes in the context
 * block under "Manifest", using the current portal login. Like the download-state action, it logs
 * in when needed, asks EDataManifestStore for each item's link by package key, and writes it onto
 * the item. Every failure, including a failed login, becomes a formatted ErrorMessage and a false
 * result.
 */
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.SOA.Utils;
using LorroVo.Utils;
using Quadato.QuariLio.EData.Properties;
using System;

namespace Quadato.QuariLio.EData
{
    class EDataUpdateManifestDownloadLinksAction : IEplAction
    {
        public bool Execute(ActionCallingContext oActionCallingContext)
        {
            try
            {
                // Any result other than true triggers a login attempt.
                if (PortalLogin.loginSuccessful() != true)
                {
                    try
                    {
                        PortalLogin.loginAndUpdateUrl(DataPortalUtils.GetLoginPortalLink());
                    }
                    catch (Exception loginException)
                    {
                        // An exception thrown during login is wrapped so that the LoginFailed text
                        // comes first, followed by the original message.
                        throw new Exception(QuariLio.EData.Properties.Resources.LoginFailed + ' ' + loginException.Message);
                    }

                    // The login can finish without throwing and still fail, so the state is
                    // checked again here.
                    if (PortalLogin.loginSuccessful() != true)
                    {
                        throw new Exception(QuariLio.EData.Properties.Resources.LoginFailed);
                    }
                }

                ContextParameterBlock contextParameterBlock = oActionCallingContext.GetContextParameter();
                if (contextParameterBlock == null)
                {
                    throw new Exception(string.Format(QuariLio.EData.Properties.Resources.InvalidActionParameterName, "ContextParameter"));
                }

                object manifestObj = null;
                // The return value of Get is ignored. A missing entry leaves manifestObj null, and
                // the "as" cast then gives null, which is handled just below.
                contextParameterBlock.Get("Manifest", ref manifestObj);
                Manifest manifest = manifestObj as Manifest;
                if (manifest == null)
                {
                    throw new Exception(string.Format(QuariLio.EData.Properties.Resources.InvalidActionParameterName, "Manifest"));
                }
                // The store is created with two empty strings and is used here only to build
                // links.
                EDataManifestStore downloadStore = new EDataManifestStore(string.Empty, string.Empty);

                foreach (Package mPackage in manifest.ManifestPackages)
                {
                    foreach (PackageItem mItem in mPackage.Items)
                    {
                        // The link is rebuilt from the item and its package key and written back
                        // in place. For example, a manifest with two packages of three items each
                        // gets six new links.
                        mItem.DownloadLink = downloadStore.getManifestItemDownloadLink(mItem, mPackage.Key);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // The error text is formatted from the class name and the exception message.
                string errorMsg = string.Format(QuariLio.EData.Properties.Resources.ActionError, GetType().Name, ex.Message.ToString());
                oActionCallingContext.AddParameter("ErrorMessage", errorMsg);
                return false;
            }
        }

        public void GetActionProperties(ref ActionProperties actionProperties)
        {
        }

        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            Name = GetType().Name;
            Ordinal = 20;
            return true;
        }
    }
}
