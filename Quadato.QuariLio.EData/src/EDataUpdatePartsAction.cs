/*
 * Uploads a JSON parts list given by file path, asks the portal to update those parts, imports the
 * resulting manifest, and returns the imported part numbers to the caller. The steps run in order:
 * log in if needed, upload the file, request the list-local-parts link, then take the manifest
 * link and session id from the update link's query and import through EDataPortalProxy. Errors are
 * reported in ErrorMessage with a false result.
 */
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.Electrical;
using Quadato.DorvaLix.DataModel.EObjectHandling;
using Quadato.DorvaLix.DataModel.Graphics;
using Quadato.DorvaLix.DataModel.MasterData;
using Quadato.SOA.Utils;
using LorroVo.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Policy;
using System.Windows.Forms;
using Quadato.QuariLio.EData.Properties;
using ContextParameterBlock = Quadato.DorvaLix.Base.ContextParameterBlock;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices.ComTypes;
using Quadato.DorvaLix.DataModel.EProjectManagement;
using Settings = Quadato.DorvaLix.Base.Settings;

namespace Quadato.QuariLio.EData
{
    /// <summary>
    /// Action-Klasse, die von EPLAN aufgerufen wird.
    /// Dateiname der EPLAN-Action-Klasse = IEplAction
    /// </summary>
    class EDataUpdatePartsAction : IEplAction
    {
        public bool Execute(ActionCallingContext oActionCallingContext)
        {
            try
            {
                string tempFilePath = string.Empty;

                // A missing "FILEPATH" leaves the path empty, so File.Exists below is false and
                // the action fails with FileUploadFiled.
                oActionCallingContext.GetParameter("FILEPATH", ref tempFilePath);

                // Any result other than true triggers a login attempt. An exception thrown during
                // login is wrapped after the LoginFailed text.
                if (PortalLogin.loginSuccessful() != true)
                {
                    try
                    {
                        PortalLogin.loginAndUpdateUrl(DataPortalUtils.GetLoginPortalLink());
                    }
                    catch (Exception loginException)
                    {
                        throw new Exception(QuariLio.EData.Properties.Resources.LoginFailed + ' ' + loginException.Message);
                    }

                    // The login can finish without throwing and still fail, so the state is
                    // checked again here.
                    if (PortalLogin.loginSuccessful() != true)
                    {
                        throw new Exception(QuariLio.EData.Properties.Resources.LoginFailed);
                    }
                }
                

                bool fileUploaded = false;                

                if (File.Exists(tempFilePath))
                {
                    try
                    {
                        Uploader uploader = new Uploader();
                        if (uploader.uploadFileAsync(tempFilePath, Uploader.FileType.JSONPartsList))
                        {
                            fileUploaded = true;
                        }
                    }
                    catch (Exception e)
                    {
                        // A WebException with status RequestCanceled means the upload was
                        // cancelled, and the action returns false without an ErrorMessage. Any
                        // other upload error is thrown again with its message and reported by the
                        // outer catch.
                        if (e is WebException && (((WebException)e).Status == WebExceptionStatus.RequestCanceled))
                        {
                            return false;
                        }
                        throw new Exception(e.Message);
                    }
                }

                // This check covers a missing file as well as a false return from the uploader.
                if (!fileUploaded)
                {
                    throw new Exception(QuariLio.EData.Properties.Resources.FileUploadFiled);
                }

                using (WebClient updateWebClient = new WebClient())
                {
                    // This sends a request to the list-local-parts link with the session-updated
                    // URL. The returned text is not used.
                    updateWebClient.DownloadString(PortalLogin.updateUrl(DataPortalUtils.GetListLocalPartsLink()));
                }

                // The update link carries the manifest link and the session id in its query
                // string. UrlQuery reads both so the proxy can continue the same session.
                string strUrl = PortalLogin.updateUrl(DataPortalUtils.GetUpdatePartsLink());
                UrlQuery urlQuery = new UrlQuery(new Uri(strUrl), true);
                string downloadlink = urlQuery.getValue("manifest");
                string phpsessid = urlQuery.getValue("PHPSESSID");

                EDataPortalProxy portalproxy = new EDataPortalProxy(strUrl);
                portalproxy.setPhpSessId(phpsessid);

                Manifest manifest = new Manifest();
                // The import runs with an empty third argument and the flags true, false, false,
                // and it fills the new manifest by ref. If the import returns false, no strings
                // are set and the action still returns true.
                if (portalproxy.handleImportRequest(portalproxy.EDataManifestStore.getManifestUrl(downloadlink), ref manifest, string.Empty, true, false, false))
                {
                    ReceivedObjects receivedObjects = new ReceivedObjects();
                    // The manifest is read as received parts. Only their P8PartNr values are
                    // passed back to the caller.
                    receivedObjects.interpretManifestAsParts(ref manifest);

                    EplAssert assert = new EplAssert();
                    List<ReceivedPart> parts = receivedObjects.getAllParts();
                    List<string> importedPartNumbers = new List<string>();
                    foreach (var part in parts)
                    {
                        importedPartNumbers.Add(part.P8PartNr);                        
                    }                
                   
                    // The part numbers go back to the caller as the context's string array. An
                    // empty manifest gives an empty array.
                    oActionCallingContext.SetStrings(importedPartNumbers.ToArray());
                }
            }
            catch (Exception ex)
            {
                // Login, upload and import failures all end here with their message.
                oActionCallingContext.AddParameter("ErrorMessage", ex.Message);
                return false;
            }

            return true;
        }

        public void GetActionProperties(ref ActionProperties actionProperties)
        {
        }

        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            Name = "EDataUpdatePartsAction";
            Ordinal = 20; // Default value
            return true;
        }
    }
}
