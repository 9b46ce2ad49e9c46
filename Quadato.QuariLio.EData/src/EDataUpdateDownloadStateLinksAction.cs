/*
 * Refreshes the download links stored in a download state that the caller passes in the context
 * block. First it makes sure a portal login exists. Then EDataManifestStore creates a new link for
 * each item of each package. Any failure becomes a formatted ErrorMessage and a false result.
 */
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using LorroVo.Utils;
using LorroVo.Utils.AsyncDownloader.Models;
using System;

namespace Quadato.QuariLio.EData
{
    class EDataUpdateDownloadStateLinksAction : IEplAction
    {
        /// <summary>
        /// Renews the download links of a restored download state (context parameter "DownloadState") with the current login.
        /// </summary>
        public bool Execute(ActionCallingContext oActionCallingContext)
        {
            try
            {
                // Any result other than true triggers one login attempt. If the check still fails
                // afterwards, the action ends through the catch below.
                if (PortalLogin.loginSuccessful() != true)
                {
                    PortalLogin.loginAndUpdateUrl(DataPortalUtils.GetLoginPortalLink());
                    if (PortalLogin.loginSuccessful() != true)
                        throw new Exception(Properties.Resources.LoginFailed);
                }
                object state = null;
                ContextParameterBlock block = oActionCallingContext.GetContextParameter();
                // A missing block, a failed Get and an object of the wrong type all produce the
                // same error, which names "DownloadState".
                if (block == null || !block.Get("DownloadState", ref state) || !(state is DownloadStateModel))
                    throw new Exception(string.Format(Properties.Resources.InvalidActionParameterName, "DownloadState"));
                EDataManifestStore downloadStore = new EDataManifestStore(string.Empty, string.Empty);
                // Each new link is written onto the item inside the object held by the block. The
                // action returns nothing else, so callers read the links from that object.
                foreach (DownloadPackage package in ((DownloadStateModel)state).DownloadList)
                    foreach (PackageItem item in package.Package.Items)
                        item.DownloadLink = downloadStore.getManifestItemDownloadLink(item, package.Package.Key);
                return true;
            }
            catch (Exception ex)
            {
                // The error text is formatted from the class name and the exception message.
                oActionCallingContext.AddParameter("ErrorMessage", string.Format(Properties.Resources.ActionError, GetType().Name, ex.Message));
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
