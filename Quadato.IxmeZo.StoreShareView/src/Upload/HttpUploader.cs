/*
 * Uploads an exported project to a web service. A project JSON is posted first to obtain
 * ProjectId, which then fills the "{projectId}" placeholder in every page, device, layout-space,
 * file, SVG and EPP URL. Files from an export directory become UploadItem objects, kept once per
 * path in uploadItems and handed to UploadQueue; each item is built with this uploader and can
 * call the typed Upload methods. ErrorCode (401, 10 or an HTTP status) is saved with the EPP file
 * URL in publish.json beside the log file, so a later run can pick it up through
 * TryCheckPublishFile. Progress is counted in items_count.txt and sent to the web view as a DOM
 * event.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Quadato.DorvaLix.Base;
using Quadato.IxmeZo.StoreShareView.Upload.UploadItems;
using Newtonsoft.Json;
using Quadato.ObsaDex.WebView2WebControl;
using Microsoft.Web.WebView2.Wpf;

namespace Quadato.IxmeZo.StoreShareView.Upload
{
  public class HttpUploader
  {
    /// <summary>
    /// Directory of the log file; publish.json and items_count.txt live here, and
    /// TryDeleteProjectAsync deletes the whole directory.
    /// </summary>
    public string FileDirectory { get; private set; }
    /// <summary>
    /// Id taken from the project upload response; until then the "{projectId}" placeholders are
    /// replaced with whatever this holds.
    /// </summary>
    public string ProjectId { get; set; }
    public UploadLogger UploadLogger { get; }
    /// <summary>
    /// Error code read from publish.json, written by an earlier run.
    /// </summary>
    public int PreviousErrorCode { get; private set; }

    /// <summary>
    /// Guards reads and writes of items_count.txt together with succeededItemsCount.
    /// </summary>
    private readonly object lockItemCountFile = new object();

    private readonly object cancelLock = new object();
    private readonly object errorCodeLock = new object();

    public bool Canceled
    {
      get => this.canceled;
      // Cancelling also stops progress events; setting false does not turn them back on, because
      // only TryUploadFilesFromDirectoryAsync sets allowSetProgress to true.
      set { lock (this.cancelLock) { this.canceled = value; if (this.canceled) { this.allowSetProgress = false; } } }
    }

    /// <summary>
    /// 0 means no error, 401 unauthorized, 10 maximum count reached; UploadZipFileAsync may also
    /// store other HTTP status codes. Only writes take the lock.
    /// </summary>
    public int ErrorCode
    {
      get => this.errorCode;

      private set { lock (this.errorCodeLock) { this.errorCode = value; } }
    }

    public bool Unauthorized
    {
      get => this.ErrorCode == 401;
      // Clearing resets to 0 only when the current code is 401, so another stored error is kept.
      set { if (value) { this.ErrorCode = (int)HttpStatusCode.Unauthorized; } else { if (this.ErrorCode == 401) { this.ErrorCode = 0; } } }
    }

    public bool MaxCountReached
    {
      get => this.ErrorCode == 10;
      // 401 has priority: with ErrorCode 401, setting this to true leaves 401 in place. Clearing
      // only resets code 10.
      set { if (value) { if (!this.Unauthorized) { this.ErrorCode = 10; } } else { if (this.ErrorCode == 10) { this.ErrorCode = 0; } } }
    }

    /// <summary>
    /// Keyed by full file path, so each path is queued at most once; locked while adding items and
    /// while counting progress.
    /// </summary>
    private Dictionary<string, UploadItem> uploadItems = new Dictionary<string, UploadItem>();

    /// <summary>
    /// The log file's directory becomes FileDirectory; extendLogFile is passed on to UploadLogger.
    /// </summary>
    public HttpUploader(
      EplWebView2WebControl webBrowser,
      ProjectUploadContext context,
      string logFileName,
      bool extendLogFile = false)
    {
      this.webBrowser = webBrowser;
      this.context = context;
      this.UploadLogger = new UploadLogger(logFileName, extendLogFile);
      this.FileDirectory = Path.GetDirectoryName(logFileName);
    }

    /// <summary>
    /// Returns true as soon as publish.json exists, even if reading it then throws, because result
    /// is set before parsing and exceptions are only logged. The stored EPP URL is used only when
    /// the context has none yet. Code 10 limits UploadQueue runners, and 401 starts a log file
    /// upload.
    /// </summary>
    public bool TryCheckPublishFile()
    {
      var result = false;

      try
      {
        var fileName = this.FileDirectory + "\\" + "publish.json";

        if (File.Exists(fileName))
        {
          result = true;

          dynamic jsonObj = JsonConvert.DeserializeObject<object>(File.ReadAllText(fileName));

          if (string.IsNullOrEmpty(this.context.ServiceUrlEppFile))
          {
            this.context.ServiceUrlEppFile = (string)jsonObj.EppFileUrl;
          }

          this.PreviousErrorCode = (int)jsonObj.ErrorCode;

          if (this.PreviousErrorCode == 10)
          {
            UploadQueue.LimitUploadRunners(limit: true);
          }
          else if (this.PreviousErrorCode == (int)HttpStatusCode.Unauthorized)
          {
            // try to upload logfile
            this.TryUploadLogFileAsync();
          }
        }
      }
      catch (Exception ex)
      {
        this.UploadLogger.AddLogEntryException("CheckPublishFile", ex);
      }

      return result;
    }

    /// <summary>
    /// Saves the current ErrorCode and EPP file URL for TryCheckPublishFile in a later run; write
    /// errors are only logged.
    /// </summary>
    public void TryWritePublishFile()
    {
      try
      {
        var jsonContent = JsonConvert.SerializeObject(new { ErrorCode = this.ErrorCode, EppFileUrl = this.context.ServiceUrlEppFile });

        var fileName = this.FileDirectory + "\\" + "publish.json";

        File.WriteAllText(fileName, jsonContent);
      }
      catch (Exception ex)
      {
        this.UploadLogger.AddLogEntryException("WritePublishFile", ex);
      }
    }

    /// <summary>
    /// Callers must handle three outcomes: the service tuple; a WebException carrying a response,
    /// which gives an empty id and that status code; or null after any other failure, which is
    /// logged.
    /// </summary>
    public Tuple<string, HttpResponseMessage> TryUploadProject(string json)
    {
      try
      {
        var result = this.UploadProject(json);

        // Set even for a failing status, from the last path segment of the response body.
        this.ProjectId = result.Item1;

        if (result.Item2.IsSuccessStatusCode)
        {
          this.UploadLogger.AddLogEntry("UploadProject", this.ProjectId);
          this.UploadLogger.AddLogEntryDirect("---");
        }
        else
        {
          this.UploadLogger.AddLogEntry("UploadProject", result.Item2.StatusCode.ToString());
        }

        return result;
      }
      catch (WebException wex)
      {
        var webResponse = wex.Response as HttpWebResponse;
        if (webResponse != null)
        {
          return new Tuple<string, HttpResponseMessage>(string.Empty, new HttpResponseMessage(webResponse.StatusCode));
        }

        this.UploadLogger.AddLogEntryException("UploadProject", wex);
      }
      catch (Exception ex)
      {
        this.UploadLogger.AddLogEntryException("UploadProject", ex);
      }

      return null;
    }

    /// <summary>
    /// Sends the project JSON with PUT. A 401 sets Unauthorized and returns false, a 403 returns
    /// true, any other failing status returns false, and exceptions are logged and return false.
    /// </summary>
    public async Task<bool> TryUpdateProjectAsync(string json)
    {
      try
      {
        var httpClient = this.CreateHttpClientAuthorized();
        var content = (HttpContent)new StringContent(json);
        content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");

        var url = this.context.ServiceUrlProject;

        using (var response = await httpClient.PutAsync(url, content))
        {
          if (!response.IsSuccessStatusCode)
          {
            this.UploadLogger.AddLogEntry("UpdateProject", response.StatusCode.ToString());

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
              this.Unauthorized = true;
            }
            else if (response.StatusCode == HttpStatusCode.Forbidden)
            {
              return true;
            }

            return false;
          }
        }

        return true;
      }
      catch (Exception ex)
      {
        this.UploadLogger.AddLogEntryException("UpdateProject", ex);
      }

      return false;
    }

    public async Task TryDeleteProjectAsync()
    {
      // set upload item to cancel
      foreach (var uploadItem in this.uploadItems)
      {
        // Each item is locked while Skip runs.
        lock (uploadItem.Value)
        {
          uploadItem.Value.Skip();
        }
      }

      // wait for deactivated items: UploadStatus.Failed
      await Task.WhenAll(this.uploadItems.Select(x => x.Value.WaitForCompletion()));

      try
      {
        // Deletion is recursive; errors go to EplAssert instead of being thrown.
        Directory.Delete(this.FileDirectory, true);
      }
      catch (Exception ex)
      {
        new EplAssert().Assert(false, ex.Message + " (project id " + this.ProjectId + ")");
      }

      try
      {
        // Body is a JSON array holding the id, e.g. id "42" gives ["42"]. Anything other than 204
        // No Content is reported through EplAssert.
        var jsonContent = $"[\"{this.ProjectId}\"]";

        var response = this.UploadJson(jsonContent, this.context.ServiceUrlDeletions);

        if (response.StatusCode != HttpStatusCode.NoContent)
        {
          new EplAssert().Assert(false, "Delete project error " + response.StatusCode.ToString());
        }
      }
      catch (Exception ex)
      {
        new EplAssert().Assert(false, ex.Message + " (project id " + this.ProjectId + ")");
      }
    }

    /// <summary>
    /// Only asks UploadQueue to skip this project's queued items; no state in this class changes.
    /// </summary>
    public void BreakUpload()
    {
      UploadQueue.SkipItemsOfProject(this.ProjectId);
    }

    /// <summary>
    /// The id is the text after the last '/' in the response body, e.g. a body ".../projects/42"
    /// gives "42". Blocks on the body read.
    /// </summary>
    public Tuple<string, HttpResponseMessage> UploadJsonGetId(string json, string url)
    {
      var response = this.UploadJson(json, url);

      return new Tuple<string, HttpResponseMessage>(response.Content.ReadAsStringAsync().Result.Split('/').LastOrDefault(), response);
    }

    /// <summary>
    /// DeserializeObject throws on malformed JSON, so invalid content stops here before any request
    /// is sent. The POST is waited for synchronously through Result.
    /// </summary>
    public HttpResponseMessage UploadJson(string json, string url)
    {
      // Check json content MUST be valid!
      JsonConvert.DeserializeObject(json);

      var httpClient = this.CreateHttpClientAuthorized();
      var content = (HttpContent)new StringContent(json);
      content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");

      return httpClient.PostAsync(url, content).Result;
    }

    /// <summary>
    /// Each call creates a new HttpClient on the shared static handler. The access token goes into
    /// the Authorization header as is, with a 10-minute timeout.
    /// </summary>
    private HttpClient CreateHttpClientAuthorized()
    {
      var httpClient = new HttpClient(HttpClientHandler);
      httpClient.DefaultRequestHeaders.Add("Authorization", this.context.AccessToken);

      httpClient.Timeout = TimeSpan.FromMinutes(10.0);
      return httpClient;
    }

    /// <summary>
    /// Does nothing for a null, empty or missing directory. Only top-level files are taken: .txt
    /// files whose name starts with "0", plus .svg, .png and .e3d files. The finally block logs
    /// every item that did not succeed, then any exception.
    /// </summary>
    public async Task TryUploadFilesFromDirectoryAsync(string fileDirectory)
    {
      if (!string.IsNullOrEmpty(fileDirectory) && Directory.Exists(fileDirectory))
      {
        Exception exception = null;

        try
        {
          this.UploadLogger.AddLogEntry("START", "UploadFilesFromDirectory");

          // e.g. "0-devices.txt" and "0-layoutspaces.txt" match; "page.txt" does not.
          var files = Directory.EnumerateFiles(fileDirectory, "*.txt", SearchOption.TopDirectoryOnly).Where(file => Path.GetFileNameWithoutExtension(file).StartsWith("0")).ToList();

          var imageFiles = Directory.EnumerateFiles(fileDirectory, "*.*", SearchOption.TopDirectoryOnly).Where(file =>
            file.EndsWith(".svg", StringComparison.OrdinalIgnoreCase) ||
            file.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ||
            file.EndsWith(".e3d", StringComparison.OrdinalIgnoreCase)).ToList();

          files.AddRange(imageFiles);

          this.AddFilesToUploadQueue(files);

          // Enabled only after all items are in uploadItems, so progress events use the full item
          // count as total.
          this.allowSetProgress = true;

          // publish.json is reset to ErrorCode 0 with no EPP URL before waiting;
          // TryWritePublishFile can overwrite it later.
          File.WriteAllText(this.FileDirectory + "\\" + "publish.json", "{ErrorCode: 0, EppFileUrl: null}");

          await Task.WhenAll(this.uploadItems.Select(x => x.Value.WaitForCompletion()));
          this.UploadLogger.AddLogEntry("END", "UploadFilesFromDirectory");
        }
        catch (Exception ex)
        {
          exception = ex;
        }
        finally
        {
          var logDirect = true;
          // logDirect makes sure the "---" separator is written once, before the first item that
          // did not succeed.
          foreach (var uploadItem in this.uploadItems)
          {
            if (uploadItem.Value.Status != UploadStatus.Succeeded)
            {
              if (logDirect)
              {
                logDirect = false;
                this.UploadLogger.AddLogEntryDirect("---");
              }

              this.UploadLogger.AddLogEntryDirect($"{uploadItem.Value.Status}:\t{Path.GetFileName(uploadItem.Value.FileName)}");
            }
          }

          if (exception != null)
          {
            this.UploadLogger.AddLogEntryDirect("---");
            this.UploadLogger.AddLogEntryException("UploadFilesFromDirectory", exception);
          }
        }
      }
    }

    /// <summary>
    /// Nothing is added after cancellation or once any item has Failed, and a path already in the
    /// dictionary is not queued again.
    /// </summary>
    public void AddFileToUploadQueue(string fullFileName)
    {
      if (this.Canceled)
      {
        return;
      }

      lock (this.uploadItems)
      {
        if (this.uploadItems.Any(x => x.Value.Status == UploadStatus.Failed))
        {
          return;
        }

        UploadItem uploadItem = null;
        this.uploadItems.TryGetValue(fullFileName, out uploadItem);

        if (uploadItem == null)
        {
          // For the name "X.de.svg" this holds "X.de".
          var claculationString = Path.GetFileNameWithoutExtension(fullFileName);
          var extension = Path.GetExtension(fullFileName).ToLower();

          if (extension == ".svg")
          {
            uploadItem = new SvgUploadItem(fullFileName, this);
            this.uploadItems[fullFileName] = uploadItem;

            // Check is svg file multilingual
            var chunks = claculationString.Split('.');
            // Exactly one dot marks a language variant; "X.svg" gives a single chunk and no page
            // item.
            if (chunks.Count() == 2)
            {
              // e.g.: "01GY63A7A6P0T7W8M7A4E6S19N.de.svg"
              var fileNameBase = Path.GetDirectoryName(fullFileName) + "\\" + chunks[0] + ".txt";
              if (!this.uploadItems.ContainsKey(fileNameBase))
              {
                var pageUploadItem = new PageUploadItem(fileNameBase, this);

                this.uploadItems[fileNameBase] = pageUploadItem;

                // The page item for "X.txt" in the same directory is queued before the SVG item,
                // which is queued below.
                UploadQueue.Enqueue(pageUploadItem);
              }
            }
          }
          else if (extension == ".txt")
          {
            // Prefix picks the item type: "0-devices" gives devices, "0-layoutspaces" gives layout
            // spaces, any other .txt is a page.
            if (claculationString.StartsWith("0-devices"))
            {
              uploadItem = new DeviceUploadItem(fullFileName, this);
            }
            else if (claculationString.StartsWith("0-layoutspaces"))
            {
              uploadItem = new LayoutSpaceUploadItem(fullFileName, this);
            }
            else
            {
              uploadItem = new PageUploadItem(fullFileName, this);
            }

            this.uploadItems[fullFileName] = uploadItem;
          }
          else
          {
            // Any other extension, such as .png or .e3d, is sent as a plain file.
            uploadItem = new FileUploadItem(fullFileName, this);
            this.uploadItems[fullFileName] = uploadItem;
          }

          UploadQueue.Enqueue(uploadItem);
        }
      }
    }

    public Tuple<string, HttpResponseMessage> UploadProject(string json)
    {
      return this.UploadJsonGetId(json, this.context.ServiceUrlProject);
    }

    /// <summary>
    /// The returned id is discarded; only the response is handed back.
    /// </summary>
    public HttpResponseMessage UploadPage(string fullFileName)
    {
      var content = this.ReadTextFile(fullFileName);

      var response = this.UploadJsonGetId(content, this.context.ServiceUrlPages.Replace("{projectId}", this.ProjectId));
      return response.Item2;
    }

    public HttpResponseMessage UploadDevices(string fullFileName)
    {
      var content = this.ReadTextFile(fullFileName);

      return this.UploadJson(content, this.context.ServiceUrlDevices.Replace("{projectId}", this.ProjectId));
    }

    public HttpResponseMessage UploadLayoutSpaces(string fullFileName)
    {
      var content = this.ReadTextFile(fullFileName);

      return this.UploadJson(content, this.context.ServiceUrlLayoutSpaces.Replace("{projectId}", this.ProjectId));
    }

    public HttpResponseMessage UploadFile(string fullFileName)
    {
      var fileName = Path.GetFileName(fullFileName);
      var url = this.context.ServiceUrlFiles;

      return this.UploadAnyFile(fullFileName, fileName, url, null);
    }

    /// <summary>
    /// For "X.de.svg" the file is sent as "X.svg" with language "de"; a single-language SVG keeps
    /// its name and gets no language part.
    /// </summary>
    public HttpResponseMessage UploadSvgFile(string fullFileName)
    {
      var fileName = Path.GetFileName(fullFileName);
      string language = null;

      // Check is svg file multilingual
      var chunks = Path.GetFileNameWithoutExtension(fullFileName).Split('.');
      if (chunks.Count() == 2)
      {
        // e.g.: "01GY63A7A6P0T7W8M7A4E6S19N.de.svg"
        fileName = chunks[0] + ".svg";
        language = chunks[1];
      }

      var url = this.context.ServiceUrlSvgFiles;

      return this.UploadAnyFile(fullFileName, fileName, url, language);
    }

    /// <summary>
    /// Sends the file as the multipart field "file" to the EPP URL. A 401 sets Unauthorized; any
    /// other failing status is written straight into ErrorCode, e.g. 500, replacing any earlier
    /// code. Exceptions are not caught here.
    /// </summary>
    public async Task<bool> UploadZipFileAsync(string fullFileName)
    {
      var fileName = Path.GetFileName(fullFileName);

      var url = this.context.ServiceUrlEppFile.Replace("{projectId}", this.ProjectId);

      url = url.Replace("{projectId}", this.ProjectId);

      using (var multipart = new MultipartFormDataContent())
      {
        multipart.Add(new ByteArrayContent(File.ReadAllBytes(fullFileName)), "file", fileName);

        using (var response = await this.CreateHttpClientAuthorized().PostAsync(url, multipart))
        {
          if (response.IsSuccessStatusCode)
          {
            this.UploadLogger.AddLogEntryDirect("Uploading '" + fileName + "' successfully.");
            return true;
          }
          else if (response.StatusCode == HttpStatusCode.Unauthorized)
          {
            this.Unauthorized = true;
          }
          else
          {
            this.ErrorCode = (int)response.StatusCode;
          }

          this.UploadLogger.AddLogEntryDirect("Upload ERROR '" + fileName + "' --- StatusCode: " + response.StatusCode.ToString());

          return false;
        }
      }
    }

    /// <summary>
    /// The "language" part is added only when one is given. Any exception is logged under the file
    /// name, e.g. "X.svg (de)", and null is returned, so callers must check for null.
    /// </summary>
    private HttpResponseMessage UploadAnyFile(string fullFileName, string fileName, string url, string language)
    {
      try
      {
        using (var multipart = new MultipartFormDataContent())
        {
          multipart.Add(new ByteArrayContent(File.ReadAllBytes(fullFileName)), "file", fileName);

          if (!string.IsNullOrEmpty(language))
          {
            multipart.Add((HttpContent)new StringContent(language), "language");
          }

          var httpClient = this.CreateHttpClientAuthorized();
          url = url.Replace("{projectId}", this.ProjectId);

          return httpClient.PostAsync(url, multipart).Result;
        }
      }
      catch (Exception ex)
      {
        this.UploadLogger.AddLogEntryException(fileName + (!string.IsNullOrEmpty(language) ? " (" + language + ")" : string.Empty), ex);
      }

      return null;
    }

    /// <summary>
    /// Makes up to five attempts (idx 0 to 4), stopping on success or on 401. Waits 2, 4, 6, 8 and
    /// 10 seconds after failures. On an exception it logs, waits and calls itself with idx + 1, so
    /// the total number of attempts stays at most five.
    /// </summary>
    public async Task TryUploadLogFileAsync(int idx = 0)
    {
      try
      {
        var fullFileName = this.UploadLogger.LogFileName;

        var fileName = Path.GetFileName(fullFileName);
        var url = this.context.ServiceUrlFiles;
        url = url.Replace("{projectId}", this.ProjectId);
        var httpClient = this.CreateHttpClientAuthorized();

        while (idx < 5)
        {
          using (var multipart = new MultipartFormDataContent())
          {
            multipart.Add(new ByteArrayContent(File.ReadAllBytes(fullFileName)), "file", fileName);

            using (var response = await httpClient.PostAsync(url, multipart))
            {
              this.UploadLogger.AddLogEntry("UploadLogFile", response.StatusCode.ToString());

              // Writing the log after each status entry means the next attempt uploads the updated
              // file.
              this.UploadLogger.WriteLogFile();

              if (response.IsSuccessStatusCode || (response.StatusCode == HttpStatusCode.Unauthorized))
              {
                break;
              }

              await Task.Delay(2000 * (idx + 1));
            }
          }

          idx++;
        }
      }
      catch (Exception ex)
      {
        this.UploadLogger.AddLogEntryException("UploadLogFile", ex);

        this.UploadLogger.WriteLogFile();

        await Task.Delay(2000 * (idx + 1));

        await this.TryUploadLogFileAsync(idx + 1);
      }
    }

    /// <summary>
    /// Also returns true when no items exist.
    /// </summary>
    public bool IsCompleted()
    {
      if (this.uploadItems.Any(x => x.Value.Status != UploadStatus.Succeeded))
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// With a status given, a "Result =&gt;" line framed by separators is added before writing;
    /// write failures go to EplAssert.
    /// </summary>
    public void TryWriteLogFile(string uploadStatus = null)
    {
      try
      {
        if (!string.IsNullOrEmpty(uploadStatus))
        {
          this.UploadLogger.AddLogEntryDirect("---");
          this.UploadLogger.AddLogEntryDirect("Result => " + uploadStatus);
          this.UploadLogger.AddLogEntryDirect("---");
        }

        this.UploadLogger.WriteLogFile();
      }
      catch (Exception ex)
      {
        new EplAssert().Assert(false, ex.Message);
      }
    }

    /// <summary>
    /// On the first call the count saved in items_count.txt is loaded; an unreadable file leaves 0
    /// and logs the message. Each success increments the count and rewrites the file, so progress
    /// carries over across runs. The event is sent only while allowSetProgress is true and a
    /// browser exists.
    /// </summary>
    public void SetUploadProgress(bool succeeded)
    {
      if (!this.succeededItemsCount.HasValue)
      {
        this.succeededItemsCount = 0;
        var fileName = this.GetItemsCountFileName();
        if (File.Exists(fileName))
        {
          try
          {
            lock (this.lockItemCountFile)
            {
              var count = File.ReadAllText(fileName);
              this.succeededItemsCount = Convert.ToInt32(count);
            }
          }
          catch (Exception ex)
          {
            this.UploadLogger.AddLogEntryDirect(ex.Message);
          }
        }
      }

      if (succeeded)
      {
        lock (this.lockItemCountFile)
        {
          this.succeededItemsCount = this.succeededItemsCount + 1;
          File.WriteAllText(this.GetItemsCountFileName(), this.succeededItemsCount.ToString());
        }
      }

      if (!this.allowSetProgress)
      {
        return;
      }

      if ((this.webBrowser != null))
      {
        var progress = this.CalculateUploadProgress();

        lock (this.webBrowser)
        {
          try
          {
            // e.g. {projectId:"42", progress:54}, handed to listeners as the UploadProgressEvent
            // detail.
            var props = "{projectId:\"" + this.ProjectId + "\", progress:" + progress + "}";
            var script = "var event = document.createEvent(\"CustomEvent\");";
            script += ("event.initCustomEvent(\"UploadProgressEvent\", true, true, " + props + ");");
            script += "document.dispatchEvent(event);";

            // The script is started but not awaited; script errors are swallowed so that progress
            // reporting never breaks an upload.
            this.webBrowser.ExecuteScriptAsync(script);
          }
          catch (Exception)
          {
          }
        }
      }
    }

    private string GetItemsCountFileName()
    {
      return this.FileDirectory + "\\items_count.txt";
    }

    /// <summary>
    /// Example: 10 items with 4 succeeded now and a saved count of 7 gives total 10 + 7 - 4 = 13
    /// and done 7, i.e. 53.8%, sent as "54". Above 200 items one decimal is kept. The en-us culture
    /// keeps '.' as the decimal separator that the script's object literal needs.
    /// </summary>
    private string CalculateUploadProgress()
    {
      var totalCount = 0;
      var uploadCount = 0;

      lock (this.uploadItems)
      {
        totalCount = this.uploadItems.Count();

        foreach (var uploadItem in this.uploadItems)
        {
          var item = uploadItem.Value;

          if (item != null)
          {
            if (item.Status == UploadStatus.Succeeded)
            {
              uploadCount++;
            }
          }
        }
      }

      if (this.succeededItemsCount.HasValue)
      {
        // The saved count also covers items finished in earlier runs that are not in the
        // dictionary, so the difference is added to the total.
        totalCount += this.succeededItemsCount.Value - uploadCount;
        uploadCount = this.succeededItemsCount.Value;
      }

      var progress = 0.0;

      if (totalCount > 0)
      {
        progress = ((uploadCount * 100.0) / totalCount);
      }

      var bisis = 200;
      var format = totalCount > bisis ? "F1" : "F0";

      return progress.ToString(format, new CultureInfo("en-us"));
    }

    private string ReadTextFile(string fullFileName)
    {
      string content = string.Empty;

      // Reads the whole file; StreamReader detects the encoding from a byte order mark and
      // otherwise uses UTF-8.
      using (StreamReader sr = new StreamReader(fullFileName))
      {
        content = sr.ReadToEnd();
      }

      return content;
    }

    private void AddFilesToUploadQueue(List<string> files)
    {
      foreach (var fileName in files)
      {
        this.AddFileToUploadQueue(fileName);
      }
    }

    /// <summary>
    /// Static, so every uploader and every client it creates share one handler.
    /// </summary>
    private static HttpClientHandler HttpClientHandler = new HttpClientHandler();
    private EplWebView2WebControl webBrowser = null;
    private ProjectUploadContext context = null;

    /// <summary>
    /// Stays false until all files are queued, and becomes false again on cancel.
    /// </summary>
    private bool allowSetProgress = false;

    /// <summary>
    /// Null until SetUploadProgress first runs and loads items_count.txt.
    /// </summary>
    private int? succeededItemsCount = null;

    private bool canceled = false;
    private int errorCode = 0;
  }
}
