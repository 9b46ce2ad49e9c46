/*
 * Connects the host application to a cloud parts portal. The add-in entry point registers a client
 * id and a dialog. A connector locks the portal licenses and exposes host objects to an embedded
 * browser. A basket handler sends REST requests and passes each request task to HandleResponse,
 * which blocks for at most five seconds and turns identity failures or unexpected status codes
 * into error messages. File helpers place downloads under a hash-named temp folder and copy them
 * into data directories, passing portal-supplied locators through CombineWithin so that no path
 * escapes its base folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.HEServices;
using Quadato.ObsaDex.WPF;
using Quadato.ObsaDex.WebView2WebControl;
using Quadato.IxmeZo.ECloudSolutionsView;
using Quadato.IdentityClient;

/// <summary>
/// The module for QUADATO/DataPortal Cloud.
/// </summary>
namespace Quadato.IxmeZo.EDPCloud
{
  /// <summary>
  /// The main AddIn Class (entry point of the AddIn).
  /// </summary>
  public class AddInModule : IQuariLio
  {
    public bool OnRegister(ref bool bLoadOnStart)
    {
      bLoadOnStart = false;
      return true;
    }

    public bool OnUnregister()
    {
      return true;
    }
    
    public bool OnInit()
    {
      return true;
    }

    public bool OnInitGui()
    {
      // The same client id is later passed to GetAccessToken in BasketHandler, so registering it
      // here comes before any basket request can obtain a token.
      EIdentityClientService.Instance.Value.RegisterClientId(Resources.ClientId);

      new DialogFactory("ModalDataPortalDownloadListView", typeof(View.ModalDataPortalDownloadListView), 0);

      return true;
    }

    public bool OnExit()
    {
      return true;
    }
  }
}

namespace Quadato.IxmeZo.EDPCloud
{
  public class BasketHandler
  {
    /// <summary>
    /// Read once, when the static fields are first initialized, so later changes to the setting are
    /// not seen by this class. Requests append "partscheck/" or "basketitems" directly, so the
    /// value must end with a slash.
    /// </summary>
    private static string _dataportalUrl = new Settings().ExistSetting("STATION.QuariLio.EDPCloud.ApiUrl") ? new Settings().GetStringSetting("STATION.QuariLio.EDPCloud.ApiUrl", 0) : "https://dataportal.example/api/";
    /// <summary>
    /// HandleResponse reports a request that takes longer than this as failed. Task.Wait does not
    /// cancel the request, so it keeps running in the background.
    /// </summary>
    private static TimeSpan _maxWaitingTime = TimeSpan.FromSeconds(5);
    /// <summary>
    /// One client serves every request. The bearer token is set on each HttpRequestMessage rather
    /// than on the client, so calls do not share headers.
    /// </summary>
    private static readonly HttpClient _httpClient = new HttpClient();

    /// <summary>
    /// partId stays 0 whenever false is returned. The part number is escaped, so characters such as
    /// '/' or '?' stay inside one path segment. This GET goes through GetRequest and carries no
    /// Authorization header.
    /// </summary>
    internal bool CheckPartByPartNumber(string partNumber, out int partId)
    {
      string responseContent;
      partId = 0;
      var checkPartByPartNumberRequest = GetRequest(_dataportalUrl + "partscheck/" + Uri.EscapeDataString(partNumber));
      if (!HandleResponse(checkPartByPartNumberRequest, HttpStatusCode.OK, out responseContent))
      {
        return false;
      }

      var edpPartResponse = JsonConvert.DeserializeObject<Model.EDPPartResponse>(responseContent);
      partId = edpPartResponse.Data.Attributes.PartId;
      return true;
    }


    internal void CheckPartByPartData()
    {
    }

    /// <summary>
    /// Builds one basket item per id, in list order, and posts them all in a single request that
    /// succeeds only on 201 Created. An empty list still sends one request.
    /// </summary>
    internal bool AddPartsToBasket(List<string> partIds)
    {
      var addToBasket = new Model.EDPBasket();

      foreach (var partId in partIds)
      {
        var basketItem = new Model.EDPBasketItem();
        basketItem.Relationships.Part.Data.Id = partId;
        addToBasket.Data.Add(basketItem);
      }

      var jsonObjectText = JsonConvert.SerializeObject(addToBasket);
      string responseContent;
      return HandleResponse(BasketRequest(HttpMethod.Post, jsonObjectText), HttpStatusCode.Created, out responseContent);
    }

    /// <summary>
    /// Works page by page. It lists up to 200 items, sends that same JSON back as the DELETE body,
    /// and loops while the reported total exceeded the limit. Example: a total of 450 with a limit
    /// of 200 gives passes that see 450, 250 and 50; the flag is still set after the third pass, so
    /// a fourth GET sees total 0 and returns true.
    /// </summary>
    internal bool ClearBasket()
    {
      bool needToCheckNextPage = false;
      // PrepareParameters appends keys and values without escaping, so the brackets are sent as
      // written.
      Dictionary<string, string> parameters = new Dictionary<string, string> { { "page[limit]", "200" } };

      do
      {
        string responseContent;
        if (!HandleResponse(BasketRequest(HttpMethod.Get, string.Empty, parameters), HttpStatusCode.OK, out responseContent))
        {
          return false;
        }

        var result = JsonConvert.DeserializeObject<Model.EDPDeleteBasket>(responseContent);
        if (result.Meta.Page.Total == 0)
        {
          return true;
        }

        string content;
        // The GET body is passed on unchanged as the DELETE payload, so the request names exactly
        // the items just listed. Success is 204 No Content.
        if (!HandleResponse(BasketRequest(HttpMethod.Delete, responseContent), HttpStatusCode.NoContent, out content))
        {
          return false;
        }

        if (result.Meta.Page.Total > result.Meta.Page.Limit)
        {
          // Nothing ever resets this flag, so once it is set the loop ends only when a GET reports
          // total 0 or a request fails.
          needToCheckNextPage = true;
        }
      } while (needToCheckNextPage);

      return true;
    }

    /// <summary>
    /// Returns Task&lt;object&gt; so that one result can carry either the HttpResponseMessage or,
    /// when no token could be obtained, the failed IdentityClientResponse. HandleResponse tells the
    /// two apart by type.
    /// </summary>
    private async Task<object> BasketRequest(HttpMethod httpMethod, string content, Dictionary<string, string> parameters = null)
    {
      var url = _dataportalUrl + "basketitems";

      IdentityClientResponse identityClientResponse;
      if (!ValidateCreatedIdentityClientResponse(out identityClientResponse))
      {
        return identityClientResponse;
      }

      HttpRequestMessage request = new HttpRequestMessage(httpMethod, url + PrepareParameters(parameters));

      // GET calls pass string.Empty and so send no body. Any other text is sent as UTF-8 JSON.
      if (content != string.Empty)
      {
        request.Content = new StringContent(content, Encoding.UTF8, "application/json");
      }

      request.Headers.Add("Authorization", "Bearer " + identityClientResponse.AccessToken);

      var clientEmptyBasket = _httpClient;
      // ConfigureAwait(false) matters here because HandleResponse blocks the calling thread with
      // Wait. If the continuation had to resume on a blocked UI context, the request could only
      // end by timing out.
      var responseEmptyBasket = await clientEmptyBasket.SendAsync(request).ConfigureAwait(false);

      return responseEmptyBasket;
    }

    /// <summary>
    /// The result is typed as object only so that it fits HandleResponse.
    /// </summary>
    private async Task<object> GetRequest(string requestUrl)
    {
      var client = _httpClient;
      return await client.GetAsync(requestUrl).ConfigureAwait(false);
    }

    /// <summary>
    /// The out value is set even when the call fails, so BasketRequest can return it and
    /// HandleResponse can show its Error text.
    /// </summary>
    private bool ValidateCreatedIdentityClientResponse(out IdentityClientResponse identityClientResponse)
    {
      var identityClientService = EIdentityClientService.Instance.Value;
      identityClientResponse = identityClientService.GetAccessToken(Resources.ClientId);
      return identityClientResponse.IsSuccess;
    }

    /// <summary>
    /// The first pair gets '?' and the rest get '&amp;'. Example: {page[limit]: 200} gives
    /// "?page[limit]=200". A null or empty dictionary gives "".
    /// </summary>
    private string PrepareParameters(Dictionary<string, string> parameters)
    {
      string preparedParameters = string.Empty;

      if (parameters == null)
      {
        return preparedParameters;
      }

      foreach (var param in parameters)
      {
        preparedParameters += (preparedParameters == string.Empty ? "?" : "&") + param.Key + "=" + param.Value;
      }

      return preparedParameters;
    }

    private void HandleInternalErrors(string response)
    {
      Model.EDPErrors errors;
      try
      {
        errors = JsonConvert.DeserializeObject<Model.EDPErrors>(response);
      }
      catch (JsonException)
      {
        return;
      }
      if (errors?.Errors == null)
      {
        return;
      }
      foreach (var error in errors.Errors)
      {
        var error_message = new BaseException(string.Format(Resources.IDS_ERR_FROM_DATA_PORTAL, error.Title), MessageLevel.Error);
        error_message.FixMessage();
      }
    }

    /// <summary>
    /// On timeout, responseContent stays empty. A faulted task makes Wait throw AggregateException,
    /// which is not caught here. On a status mismatch the body is still returned through
    /// responseContent after the error messages are raised.
    /// </summary>
    private bool HandleResponse(Task<object> task, HttpStatusCode expectedStatusCode, out string responseContent)
    {
      responseContent = string.Empty;
      if (!task.Wait(_maxWaitingTime))
      {
        var error = new BaseException(Resources.IDS_ERR_RESPONSE_TOO_LONG, MessageLevel.Error);
        error.FixMessage();
        return false;
      }

      if (task.Result is IdentityClientResponse identityClientResponse)
      {
        new BaseException(identityClientResponse.Error, MessageLevel.Error).FixMessage();
        return false;
      }

      // The cast holds because both request builders return either an IdentityClientResponse,
      // handled above, or an HttpResponseMessage. The using block disposes the response after its
      // body has been read.
      using (var result = (HttpResponseMessage)task.Result)
      {
        responseContent = result.Content.ReadAsStringAsync().Result;
        if (result.StatusCode != expectedStatusCode)
        {
          HandleInternalErrors(responseContent);
          return false;
        }
      }

      return true;
    }
  }
}

namespace Quadato.IxmeZo.EDPCloud
{

  /// <summary>
  /// Connect must run before the properties mean anything. They report what LockLicenses wrote into
  /// this instance's fields.
  /// </summary>
  public class DataPortalConnector : IECloudConnectBrowser, IDataPortalCloud
  {
    private bool _isDataPortalLicenseAvailable = false;
    private bool _isDataPortalProfLicenseAvailable = false;

    public void Connect(EplWebView2WebControl webBrowser)
    {
      DataPortalInit.LockLicenses(ref _isDataPortalLicenseAvailable, ref _isDataPortalProfLicenseAvailable);
      DataPortalInit.InitBrowser(webBrowser);
    }

    public void Release(EplWebView2WebControl webBrowser)
    {

    }

    public bool IsDataPortalLicenseAvailable
    {
      get
      {
        return _isDataPortalLicenseAvailable;
      }
    }
    public bool IsDataPortalProfLicenseAvailable
    {
      get
      {
        return _isDataPortalProfLicenseAvailable;
      }
    }
  }
}

namespace Quadato.IxmeZo.EDPCloud
{
  /// <summary>
  /// Helper class that exposes C# host objects to the browser's JavaScript and locks the licenses.
  /// </summary>
  internal class DataPortalInit
  {
    /// <summary>
    /// Returns without registering anything if the control or its CoreWebView2 is not yet created,
    /// so this must run after WebView2 has initialized. Page script reaches these objects by the
    /// given names through the WebView2 hostObjects bridge.
    /// </summary>
    internal static void InitBrowser(EplWebView2WebControl webBrowser)
    {
      if (webBrowser?.CoreWebView2 == null)
      {
        return;
      }

      webBrowser.CoreWebView2.AddHostObjectToScript("edpManifestParser", new ManifestHandler());
      webBrowser.CoreWebView2.AddHostObjectToScript("edpFilesHandler", new FilesHandler());
      webBrowser.CoreWebView2.AddHostObjectToScript("edpPartsImporter", new PartsImporter());
      webBrowser.CoreWebView2.AddHostObjectToScript("edpSettingsHandler", new SettingsHandler());
    }
    /// <summary>
    /// Static, so the licenses are locked at most once. Later calls return at once and leave the
    /// caller's ref arguments untouched.
    /// </summary>
    private static bool _areDataPortalLicensesChecked = false;

    public static void LockLicenses(ref bool isDataPortalLicenseAvailable, ref bool isDataPortalProfLicenseAvailable)
    {
      if (_areDataPortalLicensesChecked)
      {
        return;
      }

      // Both outputs are reset first, so an option that is missing or fails to lock reads as
      // false.
      isDataPortalLicenseAvailable = isDataPortalProfLicenseAvailable = false;
      License license = new License();
      if (license != null)
      {
        // The && short-circuits, so LockOption is tried only for options the license has. An
        // option counts as available only if the lock also succeeds.
        if (license.HasOption(LicenseOptions.LICENSE_OPTION_DATAPORTAL) &&
          license.LockOption(LicenseOptions.LICENSE_OPTION_DATAPORTAL))
        {
          isDataPortalLicenseAvailable = true;
        }
        if (license.HasOption(LicenseOptions.LICENSE_OPTION_DATAPORTAL_PROF) &&
          license.LockOption(LicenseOptions.LICENSE_OPTION_DATAPORTAL_PROF))
        {
          isDataPortalProfLicenseAvailable = true;
        }
      }
      // Set even when nothing was locked, so a failed lock is not retried.
      _areDataPortalLicensesChecked = true;
    }
  }
}

namespace Quadato.IxmeZo.EDPCloud
{
  internal class FilesHelper
  {
    internal static string EDPADL = "EDPADL";
    /// <summary>
    /// Holds each type's resolved directory. It is filled on first use by GetQuadatoDataDirPath and
    /// then reused.
    /// </summary>
    private static Dictionary<Model.FileType, string> _pathes = new Dictionary<Model.FileType, string>();
    /// <summary>
    /// Returns a placeholder path whose $(...) variables are resolved later by
    /// PathMap.SubstitutePath. Types not listed, such as Edz, give "", which Path.Combine skips as
    /// a segment.
    /// </summary>
    private static string MapDirectoryToSubstituteName(Model.FileType fileType)
    {
      string path = string.Empty;

      switch (fileType)
      {
        case Model.FileType.PartXml: path = "$(MD_XML)\\Data Portal"; break;
        case Model.FileType.Picture:
        case Model.FileType.GMacro: path = "$(MD_IMG)"; break;
        case Model.FileType.Macro: path = "$(MD_MACROS)"; break;
        case Model.FileType.Macro3D: path = "$(MD_MECHANICALMODELS)"; break;
        case Model.FileType.Contour: path = "$(MD_CONTOUR)"; break;
        case Model.FileType.Document: path = "$(MD_DOCUMENTS)"; break;
        case Model.FileType.Project: path = "$(MD_PROJECTS)\\Data Portal"; break;
        default: break;
      }

      return path;
    }

    /// <summary>
    /// Example: base C:\T\EDPADL with parts "h" and "..\..\x" resolves to C:\T\x and throws. Adding
    /// the separator before the prefix test keeps a sibling folder such as EDPADL2 from passing. A
    /// rooted part resets Path.Combine and fails the check too. The combined path is returned, not
    /// its normalized form.
    /// </summary>
    private static string CombineWithin(string baseDir, params string[] parts)
    {
      var combined = Path.Combine(new[] { baseDir }.Concat(parts).ToArray());
      var fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir)
        .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
      var fullPath = Path.GetFullPath(string.IsNullOrEmpty(combined) ? "." : combined)
        .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
      if (!fullPath.Equals(fullBase, StringComparison.OrdinalIgnoreCase) &&
        !fullPath.StartsWith(fullBase + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
      {
        throw new UnauthorizedAccessException();
      }
      return combined;
    }

    internal static string GetTmpFolderPath(string hash, Model.FileType type, string locator)
    {
      // The type folder is not substituted here, so its $(...) text becomes a literal directory
      // name under temp\EDPADL\<hash>.
      return CombineWithin(Path.Combine(Path.GetTempPath(), EDPADL), hash, MapDirectoryToSubstituteName(type), locator);
    }

    internal static string GetTmpFolderPath(string hash, string locator)
    {
      return CombineWithin(Path.Combine(Path.GetTempPath(), EDPADL), hash, locator);
    }

    /// <summary>
    /// Resolves the placeholder once per type through PathMap and caches the result. The locator is
    /// still confined by CombineWithin.
    /// </summary>
    internal static string GetQuadatoDataDirPath(Model.FileType itemType, string locator)
    {
      if (!_pathes.ContainsKey(itemType))
      {
        var mappedFileType = MapDirectoryToSubstituteName(itemType);
        mappedFileType = PathMap.SubstitutePath(mappedFileType);
        _pathes.Add(itemType, mappedFileType);
      }

      return CombineWithin(_pathes[itemType], locator);
    }

    internal static string GetTmpPartUnitFolderPath(string hash, Model.IItem item)
    {
      // Edz items skip the type folder, which matches where CopyFilesToQuadatoWorkspace looks for
      // them.
      return item.Type == Model.FileType.Edz ? GetTmpFolderPath(hash, item.Locator) : GetTmpFolderPath(hash, item.Type, item.Locator);
    }

    internal static IEnumerable<string> GetXmlPartsInDirRecursively(IEnumerable<string> paths)
    {
      // A directory yields all its .xml files, searched recursively. An existing path ending in
      // .xml yields itself. Any other entry is dropped silently.
      return paths.SelectMany(path => Directory.Exists(path) ? Directory.GetFiles(path, "*.xml", SearchOption.AllDirectories)
        : path.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) && File.Exists(path) ? new[] { path } : new string[0]);
    }
    /// <summary>
    /// On a validation failure, this adds one error to result and leaves outputPath unchanged, so
    /// callers must check result before using it.
    /// </summary>
    internal static void CreateOutputPath(string hash, string firstPartFileLocation, ref Result result, ref string outputPath)
    {
      if (string.IsNullOrEmpty(hash))
      {
        result.AddErrorMessage(Resources.IDS_ERR_EMPTY_HASH);
        return;
      }

      if (string.IsNullOrEmpty(firstPartFileLocation))
      {
        result.AddErrorMessage(Resources.IDS_ERR_EMPTY_FILE_LOCATION);
        return;
      }

      outputPath = GetTmpFolderPath(hash, firstPartFileLocation);
    }

    internal static void CreateOutputPath(string hash, string type, string firstPartFileLocation, ref Result result, ref string outputPath)
    {
      if (string.IsNullOrEmpty(hash))
      {
        result.AddErrorMessage(Resources.IDS_ERR_EMPTY_HASH);
        return;
      }

      // ParseStringToFileType returns default(Model.FileType) for text it cannot parse. Text that
      // parses to Undefined is rejected here.
      var fileType = Helper.ParseStringToFileType(type);
      if (fileType == Model.FileType.Undefined)
      {
        result.AddErrorMessage(Resources.IDS_ERR_CANNOT_PARSE_FILE_TYPE);
        return;
      }

      if (string.IsNullOrEmpty(firstPartFileLocation))
      {
        result.AddErrorMessage(Resources.IDS_ERR_EMPTY_FILE_LOCATION);
        return;
      }

      outputPath = GetTmpFolderPath(hash, fileType, firstPartFileLocation);
    }

    /// <summary>
    /// Each step is 100 divided by the item count; 4 items give 25 each. With no items the division
    /// gives Infinity and the loop does not run. Copies overwrite existing targets.
    /// </summary>
    internal static void CopyFilesToQuadatoWorkspace(Result result, Model.IImportPackage partsToImport, IList<string> itemToImport, IList<string> edzToImport)
    {
      var progress = new Progress("SimpleProgress");
      progress.SetAllowCancel(true);
      progress.SetTitle(Resources.CopyingProgress);
      double progressMax = 100.0 / partsToImport.Items.Count();
      string toQuadatoDataDir;
      string fromAppData = string.Empty;
      try
      {
        foreach (var item in partsToImport.Items)
        {
          progress.BeginPart(progressMax, item.Locator);
          // Edz files are not copied. Their temp path is handed on through edzToImport.
          if (item.Type == Model.FileType.Edz)
          {
            var edzPath = GetTmpFolderPath(partsToImport.Hash, item.Locator);
            edzToImport.Add(edzPath);
            progress.EndPart();
          }
          else
          {
            fromAppData = GetTmpFolderPath(partsToImport.Hash, item.Type, item.Locator);
            toQuadatoDataDir = GetQuadatoDataDirPath(item.Type, item.Locator);
            // Pictures and documents are copied but not added to itemToImport.
            if (item.Type != Model.FileType.Picture && item.Type != Model.FileType.Document)
            {
              itemToImport.Add(toQuadatoDataDir);
            }
            // File.Copy does not create folders, so the target's parent directory is created
            // first.
            Directory.CreateDirectory(Path.GetDirectoryName(toQuadatoDataDir));
            File.Copy(fromAppData, toQuadatoDataDir, true);

            // Cancellation is checked only after a non-Edz copy. Files already copied stay in
            // place and stay in the lists.
            if (progress.Canceled())
            {
              progress.Dispose();
              result.AddWarningMessage(Resources.IDS_IMPORT_CANCELED);
              return;
            }

            progress.EndPart();
          }
        }
      }
      catch (FileNotFoundException ex)
      {
        // The first exception ends the loop. Earlier items remain copied and listed.
        result.AddErrorMessage(string.Format(Resources.IDS_ERR_FILE_TO_IMPORT_NOT_EXIST, ex.FileName));
      }
      catch (UnauthorizedAccessException)
      {
        // The message names the last temp source path that was set, which is the one being copied
        // when access was denied.
        result.AddErrorMessage(string.Format(Resources.IDS_ERR_FILE_TO_IMPORT_ACCESS_DENIED, fromAppData));
      }
      catch (Exception e)
      {
        result.AddErrorMessage(string.Format(Resources.IDS_ERR_GENERAL_FAILURE, e.Message));
      }
      finally
      {
        // Runs on every exit path, including the cancel return, so the progress part is always
        // closed.
        progress.EndPart(true);
        progress.Dispose();
      }
    }
  }
}

namespace Quadato.IxmeZo.EDPCloud
{

  public static class Helper
  {
    internal static string GetEDPConverterName()
    {
      return "XPamImportXml";
    }

    internal static Quadato.DorvaLix.MasterData.MDPartsManagement.ImportMode GetEPLANImportMode()
    {
      return Quadato.DorvaLix.MasterData.MDPartsManagement.ImportMode.CreateNewOrUpdate;
    }

    internal static string GetProtectedFieldsScheme()
    {
      Settings settings = new Settings();
      return settings.GetStringSetting("USER.PartsManagementGui.FieldMapping.LastUsed", 0);
    }

    /// <summary>
    /// Matching is case-insensitive. Enum.TryParse also accepts numeric text such as "3".
    /// Unparsable text returns default(Model.FileType).
    /// </summary>
    internal static Model.FileType ParseStringToFileType(string type)
    {
      Model.FileType fileType;
      if (!Enum.TryParse(type, true, out fileType))
      {
        return default(Model.FileType);
      }
      return fileType;
    }

    /// <summary>
    /// Acts as a tri-state. Empty or unrecognized text leaves outValue unchanged, so the caller's
    /// initial value is the default. Example: "Yes" gives true, "0" gives false, "maybe" leaves it
    /// as it was.
    /// </summary>
    internal static void GetBoolActionParameter(string inValue, ref bool outValue)
    {
      string[] validBoolValues = { "true", "1", "yes" };
      string[] invalidBoolValues = { "false", "0", "no" };

      if (string.IsNullOrEmpty(inValue))
      {
        return;
      }

      if (validBoolValues.Contains(inValue, StringComparer.OrdinalIgnoreCase))
      {
        outValue = true;
        return;
      }

      if (invalidBoolValues.Contains(inValue, StringComparer.OrdinalIgnoreCase))
      {
        outValue = false;
      }
    }

    internal static Quadato.DorvaLix.DataModel.StorableObject GetCurrentlyEditedObject()
    {
      SelectionSet selectionSet = new SelectionSet();
      if (selectionSet != null)
      {
        // Both default locks are turned off before CurrentlyEdited is read.
        selectionSet.LockProjectByDefault = false;
        selectionSet.LockSelectionByDefault = false;
        return selectionSet.CurrentlyEdited;
      }
      return null;
    }
  }
}
