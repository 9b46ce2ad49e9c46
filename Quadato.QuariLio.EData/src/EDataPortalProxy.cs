/*
 * Talks to the data portal through a base URL, stripped of its query, and a session id held by
 * each instance. The manifest store property is built lazily from both, so setPhpSessId must run
 * before the store's first use for the id to reach it. handleImportRequest downloads a manifest,
 * confirms it with the user, stores or queues the listed files and imports the collected part XML
 * into the parts database. handleDeviceListImportRequest fetches a device list into a project,
 * while postActionUrl and clearBasket each send a single request. DownloadInAsyncDownloader hands
 * a manifest to the background downloader.
 */
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.MasterData;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.GraphicsEditor;
using Quadato.DorvaLix.DataModel.Graphics;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.HEServices;
using Quadato.DorvaLix.System;

#region usings
using System;
using System.IO;
#region eplassert_using

using Quadato.DorvaLix.EventHandling;

#endregion
#region eplassertForLog_using

using Quadato.DorvaLix.Base;

#endregion
#region messages_for_logfile_using
using Quadato.SOA.Utils;

#endregion
#endregion

namespace Quadato.QuariLio.EData
{
  public class EDataPortalProxy
  {
    /// <summary>
    /// Shared instance slot: it stays null until setInstance stores a proxy, and getInstance never
    /// creates one.
    /// </summary>
    private static EDataPortalProxy mEdpPortalProxyInstance;
    /// <summary>
    /// Static, so the first proxy constructed creates it and every later instance reuses it.
    /// </summary>
    private static Quadato.SOA.Utils.BaseErroMan mErrorHandler;
    private string mPortalUrl;
    /// <summary>
    /// An empty value means no session; clearBasket and postActionUrl then leave out the PHPSESSID
    /// parameter.
    /// </summary>
    private string mPhpSessId = "";
    private LorroVo.Utils.ManifestStore mManifestStore;


    public static EDataPortalProxy getInstance()
    {
      return mEdpPortalProxyInstance;
    }
    public static void setInstance(EDataPortalProxy p)
    {
      mEdpPortalProxyInstance = p;
    }

    public LorroVo.Utils.ManifestStore EDataManifestStore
    {
      get
      {
        // The store is created once, with the URL and session id current at first access; later
        // setPhpSessId calls do not reach an existing store.
        if (mManifestStore == null)
        {
          mManifestStore = new EDataManifestStore(mPortalUrl, mPhpSessId);
        }
        return mManifestStore;
      }
    }

    public EDataPortalProxy(string portalUrl)
    {
      // Clearing the query keeps the scheme, host and path. A portal.php link carrying action and
      // PHPSESSID in its query is stored as the bare portal.php address.
      System.UriBuilder cleanUri = new System.UriBuilder(portalUrl);
      cleanUri.Query = "";
      mPortalUrl = cleanUri.Uri.AbsoluteUri;
      if (mErrorHandler == null)
      {
        // we start logging with the base
        mErrorHandler = new Quadato.SOA.Utils.BaseErroMan(42L);
      }
    }

    public void setPhpSessId(string phpSessId)
    {
      mPhpSessId = phpSessId;
    }

    public void clearBasket()
    {
      //this forces an exception if there is no connection
      if (LorroVo.Utils.W3InternetConnection.Exists)
      {
        // Builds a GET query on the bare portal URL; the reply is written to a temp file and not
        // read.
        string deleteAllUrl = (mPortalUrl + "?action=basket-deleteAll&" + Protocol.VersionAsCgiParameter);
        if ((mPhpSessId != null) && (mPhpSessId != ""))
          deleteAllUrl += ("&PHPSESSID=" + mPhpSessId);
        Quadato.SOA.Utils.Web.downloadFile(new System.Uri(deleteAllUrl), System.IO.Path.GetTempPath() + @"\eic-tmp.tmp");
      }
    }

    /// <summary>
    /// Convenience overload that uses a fresh manifest, shows the dialog and never switches to
    /// async downloading.
    /// </summary>
    public bool handleImportRequest(string manifestUrl, string p8partnr = "")
    {
      LorroVo.Utils.Manifest manifest = new LorroVo.Utils.Manifest();
      return handleImportRequest(manifestUrl, ref manifest, p8partnr, false, false, false);
    }

    /// <summary>
    /// Returns true only when part XML was collected and imported. Async hand-off, cancellation,
    /// user rejection, a missing parts database, no files and caught errors all return false. With
    /// asyncDownloadImport the manifest passed by ref must already be loaded: the manifest download
    /// is skipped and NumFilesToLoad is taken from it.
    /// </summary>
    public bool handleImportRequest(string manifestUrl,
                                    ref LorroVo.Utils.Manifest manifest,
                                    string p8partnr = "",
                                    bool silent = false,
                                    bool allowAsyncDownload = false,
                                    bool asyncDownloadImport = false)
    {
      bool importDone = false;
      // A live connection is only required when asyncDownloadImport is off.
      if (LorroVo.Utils.W3InternetConnection.Exists || asyncDownloadImport) //this forces an exception if there is no connection
      {
        Quadato.SOA.Utils.ExceptionCollector exceptionCollector =
          new Quadato.SOA.Utils.ExceptionCollector(Quadato.QuariLio.EData.Properties.Resources.HandleRequestImportFailed);
        int exceptionCount = 0;
        Quadato.DorvaLix.Base.Progress progress = null;
        try
        {
          progress = new Quadato.DorvaLix.Base.Progress("SimpleProgress");
          progress.SetAllowCancel(true);
          progress.ShowImmediately();
          progress.SetTitle(Quadato.QuariLio.EData.Properties.Resources.SettingsDDDTitle);

          string manifestFile = "";
          if ((!progress.Canceled()) && (!asyncDownloadImport))
          {
            using (LorroVo.Utils.ProgressPart pp1 =
              new LorroVo.Utils.ProgressPart(progress, 10, Quadato.QuariLio.EData.Properties.Resources.DetectContainedFiles, false))
            {
              manifestFile = Quadato.SOA.Utils.TempFile.getTempFile("eic.manifest", "xml");
              string manifestDlUrl = Quadato.QuariLio.EData.PortalLogin.updateUrl(manifestUrl);
              Quadato.SOA.Utils.Web.downloadFile(new Uri(manifestDlUrl), manifestFile, progress);

              if (!progress.Canceled())
              {
                // The portal can answer with an XML message instead of a manifest; that becomes an
                // exception handled by the outer catch.
                Quadato.SOA.Utils.XmlMessage xmlMsg = new Quadato.SOA.Utils.XmlMessage(manifestFile, true, manifestDlUrl);
                if (xmlMsg.HasMessage)
                {
                  throw new Quadato.DorvaLix.Base.BaseException(xmlMsg.Message, Quadato.DorvaLix.Base.MessageLevel.Error);
                }
              }
            }
          }
          if (!progress.Canceled())
          {
            int numFilesToLoad = 0;
            using (LorroVo.Utils.ProgressPart pp1 =
              new LorroVo.Utils.ProgressPart(progress, 10, Quadato.QuariLio.EData.Properties.Resources.DetectContainedFiles, false))
            {
              // A null manifest passed by ref is replaced here, so the caller receives the new,
              // loaded object.
              if (manifest == null)
              {
                manifest = new LorroVo.Utils.Manifest();
              }
              if (asyncDownloadImport)
              {
                // manifest is already loaded.
                // get number of files from manifest
                numFilesToLoad = manifest.NumFilesToLoad();
              }
              else
              {
                // load manifest for the first time
                numFilesToLoad = manifest.loadManifest(EDataManifestStore, manifestFile, exceptionCollector, progress, p8partnr);
              }
            }
            // Zero files, or any error collected while loading, skips the dialog and the import;
            // the collected errors are shown after the try. exceptionCount starts at 0, so a
            // single collected error blocks the import.
            if (numFilesToLoad >= 1)
            {
              if (exceptionCollector.count() == exceptionCount)
              {
                bool useAsyncDownloader = LorroVo.Utils.SettingsAdapter.GetBoolSetting(SettingsPaths.SETTING_ASYNC_DOWNLOADER_START_AUTOMATICALLY, true);

                // Both the caller's permission and the user setting, which defaults to true, must
                // allow it. The manifest then goes to the background downloader and the method
                // returns false without importing.
                if (allowAsyncDownload & useAsyncDownloader)
                {
                  // change to asynchronous loading mode
                  DownloadInAsyncDownloader(manifest);
                  progress.EndPart(true);
                  return false;
                }

                Quadato.DorvaLix.MasterData.MDPartsManagement.ImportMode importMode = Quadato.DorvaLix.MasterData.MDPartsManagement.ImportMode.CreateNewOrUpdate;

                #region handling dialog callback
                Quadato.DorvaLix.Base.ContextParameterBlock block = new ContextParameterBlock();
                // "1" converts to DialogResult.OK, so silent runs proceed as if confirmed;
                // otherwise the dialog's DialogModalResult replaces it.
                String result = "1";
                if (!silent)
                {
                  Quadato.DorvaLix.ApplicationFramework.ActionCallingContext dlgDeviceInfoContext = new ActionCallingContext();
                  // The dialog gets the manifest through this block and writes its choices back
                  // into the same block, which is read below.
                  block.Set("Manifest", manifest);
                  dlgDeviceInfoContext.SetContextParameter(block);
                  if (allowAsyncDownload)
                  {
                    dlgDeviceInfoContext.AddParameter("AllowAsyncDownload", "1");
                  }
                  Quadato.DorvaLix.ApplicationFramework.CommandLineInterpreter cli = new Quadato.DorvaLix.ApplicationFramework.CommandLineInterpreter();
                  cli.Execute("WPFImportConfirmDialog", dlgDeviceInfoContext);
                  dlgDeviceInfoContext.GetParameter("DialogModalResult", ref result);
                }
                System.Windows.Forms.DialogResult dialogResult = (System.Windows.Forms.DialogResult)Convert.ToInt32(result);
                #endregion

                if ((!progress.Canceled()) && (dialogResult == System.Windows.Forms.DialogResult.OK))
                {
                  bool optionalMode = false;
                  string p8mappingScheme = "";
                  bool asyncDownload = false;

                  if (silent)
                  {
                    importMode = Quadato.DorvaLix.MasterData.MDPartsManagement.ImportMode.CreateNewOrUpdate;

                    //look for setting in settingsfile
                    optionalMode = new Settings().GetBoolSetting("USER.QuariLio.EData.ImportConfirm.AdditionalData", 0);
                  }
                  else
                  {
                    #region getting settings from dlg
                    object val = null;
                    // Each value is taken only if the dialog set it; otherwise CreateNewOrUpdate,
                    // optional mode off, an empty mapping scheme and synchronous download remain.
                    if (block.Get("ImportMode", ref val))
                      importMode = (Quadato.DorvaLix.MasterData.MDPartsManagement.ImportMode)(Convert.ToInt32(val));
                    if (block.Get("OptionalMode", ref val))
                      optionalMode = Convert.ToBoolean(val);
                    if (block.Get("FieldMappingScheme", ref val))
                      p8mappingScheme = Convert.ToString(val);
                    if (block.Get("AsyncDownload", ref val))
                      asyncDownload = Convert.ToBoolean(val);
                    #endregion
                  }

                  bool allowImport = true;

                  PartsService partsSrv = new PartsService();

                  // Only a normal parts database is checked for a file on disk, after
                  // path-variable substitution and conversion to an absolute path. A missing file
                  // shows an error and skips the import, so the method returns false.
                  if (partsSrv.ActivePartsDatabase == Quadato.DorvaLix.HEServices.PartsService.PartsDatabaseType.Normal)
                  {
                    string pdbFile = partsSrv.PartsDatabase;
                    pdbFile = Quadato.DorvaLix.Base.PathMap.SubstitutePath(pdbFile);
                    pdbFile = Path.GetFullPath(pdbFile);
                    if (!File.Exists(pdbFile))
                    {
                      allowImport = false;
                      string msg = String.Format(Quadato.QuariLio.EData.Properties.Resources.MissingPartsDatabase, pdbFile);
                      Quadato.SOA.Utils.EMessageBox.ShowError(null, msg, Quadato.QuariLio.EData.Properties.Resources.HandleRequestImportFailed);
                    }
                  }

                  if (allowImport)
                  {
                    // force the creation of a new partsdatabase in case the partsdatabase comes from an older verison of eplan
                    partsSrv.UpgradePartsDb(partsSrv.PartsDatabase);

                    #region importer part
                    // Import file via W3.Utils
                    LorroVo.Utils.PartXmlCollector partXml = new LorroVo.Utils.PartXmlCollector();
                    LorroVo.Utils.ActionProxy actionProxy = new LorroVo.Utils.ActionProxy();
                    using (LorroVo.Utils.ProgressPart pp1 =
                      new LorroVo.Utils.ProgressPart(progress, 50, asyncDownloadImport ?
                      Quadato.QuariLio.EData.Properties.Resources.IntegrateFiles :
                      Quadato.QuariLio.EData.Properties.Resources.DownloadFiles,
                      false))
                    {
                      // When the user chose async download, the files are queued and partXml stays
                      // empty. The import step below is then skipped and false is returned.
                      if (asyncDownload)
                      {
                        DownloadInAsyncDownloader(manifest);
                      }
                      else
                      {
                        // Downloads each listed file into the store, or integrates it when
                        // asyncDownloadImport is set, and collects part XML files into partXml for
                        // the import step.
                        actionProxy.storePart(EDataManifestStore, progress, "-", manifest, numFilesToLoad, optionalMode, partXml, asyncDownloadImport);
                      }
                    }

                    using (LorroVo.Utils.ProgressPart pp1 =
                      new LorroVo.Utils.ProgressPart(progress, 30, Quadato.QuariLio.EData.Properties.Resources.ImportParts, true))
                    {
                      if ((!progress.Canceled()) && (partXml.getFileList().Count > 0))
                      {
                        string fileNames = partXml.getFileListAsString();
                        Quadato.DorvaLix.ApplicationFramework.Action importAction = null;
                        Quadato.DorvaLix.ApplicationFramework.ActionManager actionManager = new Quadato.DorvaLix.ApplicationFramework.ActionManager();

                        // Optional hooks: a registered pre-import action and post-import action
                        // each receive the same file name list, before and after the database
                        // import.
                        importAction = actionManager.FindAction("EDataPreImportAction", true);
                        if (importAction != null)
                        {
                          Quadato.DorvaLix.ApplicationFramework.ActionCallingContext preImportContext = new ActionCallingContext();
                          preImportContext.AddParameter("filenames", fileNames);
                          importAction.Execute(preImportContext);
                        }

                        //import part xml into eplans partdatabase.
                        try
                        {
                          actionProxy.importCollectedPartXml(partXml, importMode, p8mappingScheme, progress);
                        }
                        catch (Quadato.DorvaLix.Base.BaseException ex)
                        {
                          ex.FixMessage();
                          throw new System.Exception(Quadato.QuariLio.EData.Properties.Resources.ImportToPartsDatabaseFailed);
                        }
                        catch (System.Exception ex2)
                        {
                          Quadato.DorvaLix.Base.BaseException e = new Quadato.DorvaLix.Base.BaseException(
                                                                ex2.Message, Quadato.DorvaLix.Base.MessageLevel.Error);
                          e.FixMessage();

                          throw new System.Exception(Quadato.QuariLio.EData.Properties.Resources.ImportToPartsDatabaseFailed);
                        }

                        importAction = actionManager.FindAction("EDataPostImportAction", true);
                        if (importAction != null)
                        {
                          Quadato.DorvaLix.ApplicationFramework.ActionCallingContext postImportContext = new ActionCallingContext();
                          postImportContext.AddParameter("filenames", fileNames);
                          importAction.Execute(postImportContext);
                        }

                        importDone = true;
                      }
                    }
                    #endregion
                  }
                }
              }
              else
              {
                exceptionCount = exceptionCollector.count();
              }
            }
          }
          progress.EndPart(true);
        }
        catch (System.Exception ex)
        {
          // Silent callers get the exception after the progress dialog is closed; interactive
          // callers see a message box and the method returns false.
          if (silent)
          {
            if (progress != null)
              progress.EndPart(true);
            throw;
          }
          else
          {
            Quadato.SOA.Utils.EMessageBox.ShowError(null, ex.Message,
                                                  Quadato.QuariLio.EData.Properties.Resources.HandleRequestImportFailed);
          }
          if (progress != null)
            progress.EndPart(true);
        }
        // Errors gathered while loading the manifest are shown here, including after a caught
        // exception.
        if (exceptionCollector.count() > 0)
        {
          exceptionCollector.showMessageBox();
        }
      }
      else
      {
        // Without a connection, a silent call throws and an interactive one shows a message;
        // neither imports anything.
        if (silent)
        {
          throw new Exception(Quadato.QuariLio.EData.Properties.Resources.NoInternetConnection);
        }
        else
        {
          Quadato.SOA.Utils.EMessageBox.ShowError(null, Quadato.QuariLio.EData.Properties.Resources.NoInternetConnection,
                                                Quadato.QuariLio.EData.Properties.Resources.HandleRequestImportFailed);
        }
      }
      return importDone;
    }
    /// <summary>
    /// Returns true only after the device list is imported inside a closed undo step; any error is
    /// shown in a message box and yields false.
    /// </summary>
    public bool handleDeviceListImportRequest(string manifestUrl, string partnr, Quadato.DorvaLix.DataModel.Project hProject)
    {
      bool importDone = false;
      if (LorroVo.Utils.W3InternetConnection.Exists) //this forces an exception if there is no connection
      {
        Quadato.DorvaLix.Base.Progress progress = null;
        try
        {
          string dlUrl = "";
          progress = new Quadato.DorvaLix.Base.Progress("SimpleProgress");
          progress.SetAllowCancel(true);
          progress.ShowImmediately();
          progress.SetTitle(Quadato.QuariLio.EData.Properties.Resources.ImportDeviceList);

          string dlnFilePath = "";
          using (LorroVo.Utils.ProgressPart pp1 =
            new LorroVo.Utils.ProgressPart(progress, 50, Quadato.QuariLio.EData.Properties.Resources.DownloadFiles, false))
          {
            Quadato.DorvaLix.Base.Settings docSetting = new Quadato.DorvaLix.Base.Settings();
            var eplanGuiLang = (string)docSetting.GetStringSetting("USER.SYSTEM.GUI.LANGUAGE", 0);
            string clangSet = (string)docSetting.GetStringSetting("USER.TRANSLATE.DISPLAYED_LANGUAGE", 0);
            string clang;
            // When the displayed-language setting is "##_##", clang falls back to the GUI
            // language.
            if (clangSet == "##_##")
                clang = eplanGuiLang;
            else
                clang = clangSet;
            // The manifestUrl argument is sent as the locator value, and the request goes to
            // portal.php under the configured base URL rather than to mPortalUrl.
            string locator = manifestUrl;
            String baseUrl = (String)docSetting.GetStringSetting(Quadato.QuariLio.EData.SettingsPaths.SETTING_BASEURL, 0);
            dlUrl = baseUrl + "portal.php?context=configurator&action=item-get&type=devicelist&" +
              "locator=" + System.Web.HttpUtility.UrlEncode(locator) + "&partnr=" + System.Web.HttpUtility.UrlEncode(partnr) + "&lang=" + eplanGuiLang + "&clang=" + clang + "&PHPSESSID=" + mPhpSessId;

            dlnFilePath = Quadato.SOA.Utils.TempFile.getTempFile("tmp.devicelist", "xml");
            Quadato.SOA.Utils.Web.downloadFile(new Uri(dlUrl), dlnFilePath, progress);
          }

          using (LorroVo.Utils.ProgressPart pp1 =
            new LorroVo.Utils.ProgressPart(progress, 50, Quadato.QuariLio.EData.Properties.Resources.ImportDeviceList, true))
          {
            // The import runs inside a single undo step, and CloseUndo runs before importDone is
            // set.
            using (UndoStep undoStep = new UndoManager().CreateUndoStep())
            {
              undoStep.SetUndoDescription(Quadato.QuariLio.EData.Properties.Resources.ImportDeviceList);

              new DeviceService().ImportDeviceList(hProject, dlnFilePath, DeviceService.Format.AcadXLSX);

              undoStep.CloseUndo();
              importDone = true;
            }
          }

        }
        catch (System.Exception ex)
        {
          Quadato.SOA.Utils.EMessageBox.ShowError(null,
            ex.Message, Quadato.QuariLio.EData.Properties.Resources.ErrorImportDevice);
          if (progress != null)
            progress.EndPart(true);
        }
      }
      else
      {
        Quadato.SOA.Utils.EMessageBox.ShowError(null,
          Quadato.QuariLio.EData.Properties.Resources.NoInternetConnection, Quadato.QuariLio.EData.Properties.Resources.ErrorImportDevice);
      }
      return importDone;
    }

    /// <summary>
    /// Posts a form to baseUrl and returns true only if the response sets a result cookie whose
    /// decoded value is "true". A WebException becomes an exception with a network-error message,
    /// and no connection shows a message and returns false.
    /// </summary>
    public bool postActionUrl(string action, string parameters, string baseUrl)
    {
      bool success = false;

      Quadato.DorvaLix.System.EplApplication myApp = new Quadato.DorvaLix.System.EplApplication();
      var eve = myApp.Version;

      if (LorroVo.Utils.W3InternetConnection.Exists) //this forces an exception if there is no connection
      {
        try
        {
          System.Net.HttpWebRequest httpWebRequest = PortalLogin.CreateRequest(baseUrl);
          httpWebRequest.Referer = baseUrl;
          httpWebRequest.Method = "POST";
          httpWebRequest.ContentType = "application/x-www-form-urlencoded";
          httpWebRequest.CookieContainer = new System.Net.CookieContainer();
          using (System.IO.Stream writeStream = httpWebRequest.GetRequestStream())
          {
            using (System.IO.StreamWriter writeStreamWriter = new System.IO.StreamWriter(writeStream))
            {
              string gLanguage = DataPortalUtils.GetGuiLanguage();
              // parameters is appended without encoding, so callers must pass it already
              // URL-encoded, for example "a=1&b=x%20y".
              writeStreamWriter.Write("action={0}&lang={1}&ev={2}&{3}", System.Web.HttpUtility.UrlEncode(action), gLanguage, System.Web.HttpUtility.UrlEncode(eve), parameters);
              writeStreamWriter.Write("&" + Protocol.VersionAsCgiParameter);
              if ((mPhpSessId != null) && (mPhpSessId.Length > 0))
                writeStreamWriter.Write("&PHPSESSID={0}", System.Web.HttpUtility.UrlEncode(mPhpSessId));
              // The request body has to be closed before GetResponse sends the request.
              writeStreamWriter.Close();
              writeStream.Close();

              using (System.Net.HttpWebResponse httpWebResponse = (System.Net.HttpWebResponse)httpWebRequest.GetResponse())
              {
                var cookies = httpWebResponse.Cookies;
                string result;
                // The result is read from the raw Set-Cookie header and URL-decoded before it is
                // compared with "true".
                if (PortalLogin.readCookieValFromHeader(httpWebResponse.Headers["Set-Cookie"], "result", out result))
                {
                  if (System.Web.HttpUtility.UrlDecode(result) == "true")
                  {
                    success = true;
                  }
                }

                // The body is read to the end and discarded.
                using (System.IO.Stream responseStream2 = httpWebResponse.GetResponseStream())
                {
                  System.Text.Encoding encode = System.Text.Encoding.GetEncoding("utf-8");
                  System.IO.StreamReader readStream2 = new System.IO.StreamReader(responseStream2, encode);
                  readStream2.ReadToEnd();
                  readStream2.Close();
                  responseStream2.Close();
                }
              }
            }
          }
        }
        catch (System.Net.WebException exc)
        {
          throw new System.Exception(String.Format(Quadato.QuariLio.EData.Properties.Resources.LoginFailedDueToNetworkErrorX, exc.Message), exc);
        }
      }
      else
      {
        Quadato.SOA.Utils.EMessageBox.ShowError(null, "No internet connection available", Quadato.QuariLio.EData.Properties.Resources.DataPortalError);
      }
      return success;
    }

    /// <summary>
    /// Fills in a download link for every item of every package, then passes the manifest in a
    /// parameter block to the action that starts the background downloader.
    /// </summary>
    void DownloadInAsyncDownloader(LorroVo.Utils.Manifest manifest)
    {
      // add Locator to each PackageItem
      foreach (LorroVo.Utils.Package pkg in manifest.ManifestPackages)
      {
        foreach (LorroVo.Utils.PackageItem pkgItem in pkg.Items)
        {
          pkgItem.DownloadLink = EDataManifestStore.getManifestItemDownloadLink(pkgItem, pkg.Key, "");
        }
      }

      var block = new ContextParameterBlock();
      block.Set("Manifest", manifest);

      ActionCallingContext dlgDeviceInfoContext = new ActionCallingContext();
      dlgDeviceInfoContext.SetContextParameter(block);

      // start AsyncDownloader
      CommandLineInterpreter cli = new CommandLineInterpreter();
      cli.Execute("EDPStartAsyncDownloadAction", dlgDeviceInfoContext);
    }
  }
}
