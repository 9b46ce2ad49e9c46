using Quadato.JalteviaApi.Base;
using Quadato.DorvaLix.Base;
using Quadato.IxmeZo.EManage.Models;
using Quadato.IxmeZo.EManage.Models.MasterData;
using Quadato.IxmeZo.EManage.Properties;
using Quadato.IxmeZo.EManage.Utilities;
using Quadato.ObsaDex.WebView2WebControl.HostObjects;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Quadato.IxmeZo.EManage.Services
{
    /// <summary>
    /// Class that expose all functionality to be used by the UI
    /// </summary>
    public class EManageService : Interfaces.IEManageService
    {
        /// <summary>
        /// Source of the access token and every endpoint URL. The token is read each time a message
        /// is built, and RefreshToken overwrites it, so a refresh done for one call is also seen by
        /// later calls on any method.
        /// </summary>
        readonly private EmanageContext context;
        /// <summary>
        /// Used only by RefreshToken. It stays null when the one-argument constructor is used, and
        /// then the 401 retry loop keeps sending the old token.
        /// </summary>
        readonly private IJavascriptCallback callback;

        public EManageService(EmanageContext context, IJavascriptCallback callback)
        {
            this.context = context;
            this.callback = callback;
        }

        /// <summary>
        /// Without a callback, token refresh cannot happen: RefreshToken only shows an error and
        /// returns, but the retry loop still does all its waits.
        /// </summary>
        public EManageService(EmanageContext context) => this.context = context;

        #region FileStore

        /// <summary>
        /// Handlers are attached before the download starts, so they see the first events; null
        /// handlers are skipped. The using block disposes the client once the awaited download
        /// finishes, fails or is cancelled.
        /// </summary>
        public async Task DownloadFileAsync(string downloadUrl, string downloadPath, HttpClientDownloadWithProgress.ProgressChangedHandler progressCallback, HttpClientDownloadWithProgress.OnDownloadStartHandler downloadStartCallback, CancellationToken cancellationToken)
        {
            using (var client = new HttpClientDownloadWithProgress(downloadUrl, downloadPath, this.context.AccessToken))
            {
                if (progressCallback != null)
                {
                    client.ProgressChanged += progressCallback;
                }

                if (downloadStartCallback != null)
                {
                    client.DownloadStarted += downloadStartCallback;
                }

                await client.StartDownloadAsync(cancellationToken);
            }
        }

        /// <summary>
        /// Blocking counterpart of DownloadFileAsync with the same handler setup; it calls
        /// StartDownload instead of awaiting.
        /// </summary>
        public void DownloadFile(string downloadUrl, string downloadPath, HttpClientDownloadWithProgress.ProgressChangedHandler progressCallback, HttpClientDownloadWithProgress.OnDownloadStartHandler downloadStartCallback, CancellationToken cancellationToken)
        {
            using (var client = new HttpClientDownloadWithProgress(downloadUrl, downloadPath, this.context.AccessToken))
            {
                if (progressCallback != null)
                {
                    client.ProgressChanged += progressCallback;
                }

                if (downloadStartCallback != null)
                {
                    client.DownloadStarted += downloadStartCallback;
                }

                client.StartDownload(cancellationToken);
            }
        }

        /// <summary>
        /// Posts to the project SAS endpoint with the current token and returns the SasUrl field of
        /// the JSON body. A non-success status gives an empty string, so callers must check for it.
        /// Because the call blocks on .Result, send failures surface wrapped in an
        /// AggregateException.
        /// </summary>
        public string GetProjectDownloadUrl()
        {
            using (var httpClient = new HttpClient())
            {
                HttpRequestMessage message = HttpMessageFactory.GenerateAuthorizedMessage(HttpMethod.Post, this.context.AccessToken, this.context.ProjectGetSasUrl);
                var response = httpClient.SendAsync(message).Result;

                if (!response.IsSuccessStatusCode)
                {
                    return string.Empty;
                }

                SasResponse sasResponse = JsonConvert.DeserializeObject<SasResponse>(response.Content.ReadAsStringAsync().Result);

                return sasResponse.SasUrl;
            }

        }

        /// <summary>
        /// Sends every file in one multipart POST and returns the raw response without checking its
        /// status, so the caller must inspect it. A missing file makes File.ReadAllBytes throw
        /// while the payload is built, and the last catch reports and rethrows that exception.
        /// </summary>
        public HttpResponseMessage UploadToProjectStore(string[] filePaths)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    // The one-day timeout keeps HttpClient's default 100-second limit from
                    // applying to the whole upload.
                    client.Timeout = TimeSpan.FromDays(1);
                    HttpRequestMessage message = HttpMessageFactory.GenerateAuthorizedMessage(HttpMethod.Post, this.context.AccessToken, this.context.ProjectUploadUrl);
                    message.Content = BuildPayloadToUpload(filePaths);

                    return client.SendAsync(message).Result;
                }
            }
            catch (TaskCanceledException)
            {
                new BaseException(Resources.IDS_CANCELED, MessageLevel.Cancel).FixMessage();
                throw;
            }
            catch (AggregateException ae)
            {
                // Blocking on .Result wraps send failures, so cancellations and timeouts usually
                // arrive here rather than in the TaskCanceledException catch.
                new JalteviaAssert().Assert(false, "Aggregate: " + ae.Message);
                // Example: a timed-out send gives an aggregate holding exactly one
                // TaskCanceledException. The canceled message is shown and that inner exception is
                // rethrown, so callers see the cancellation type directly. Any other mix of inner
                // exceptions rethrows the aggregate unchanged.
                if (ae.InnerExceptions.Count == 1 && ae.InnerExceptions[0] is TaskCanceledException inner)
                {
                    new BaseException(Resources.IDS_CANCELED, MessageLevel.Cancel).FixMessage();
                    throw inner;
                }
                else
                    throw;
            }
            catch (Exception ex) { new JalteviaAssert().Assert(false, ex.Message); throw; }
        }
        #endregion FileStore

        #region MasterData
        /// <summary>
        /// Posts {Name} as JSON. On success it returns the parsed entity with the status; otherwise
        /// it returns (null, status) without showing a message. Exceptions show the create-error
        /// message and are rethrown. The TaskCanceledException catch must come before the general
        /// one, because C# rejects a derived-type catch placed after its base.
        /// </summary>
        public (MasterDataEntityResponse masterDataEntityResponse, System.Net.HttpStatusCode httpStatusCode) CreateMasterData(string name)
        {
            try
            {
                using (var client = new HttpClient() { Timeout = TimeSpan.FromDays(1) })
                {
                    HttpRequestMessage message = HttpMessageFactory.GenerateAuthorizedMessage(HttpMethod.Post, context.AccessToken, context.MasterDataEntityUrl);
                    var masterDataEntityObject = new MasterDataEntityCreateRequest { Name = name };
                    string dataToSend = JsonConvert.SerializeObject(masterDataEntityObject);
                    message.Content = new StringContent(dataToSend);
                    // StringContent defaults to text/plain, so the JSON media type is set
                    // explicitly.
                    message.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                    var response = client.SendAsync(message).Result;

                    if (response.IsSuccessStatusCode)
                    {
                        return (JsonConvert.DeserializeObject<MasterDataEntityResponse>(response.Content.ReadAsStringAsync().Result), response.StatusCode);
                    }

                    return (null, response.StatusCode);
                }
            }
            catch (TaskCanceledException)
            {
                new BaseException(Resources.IDS_CANCELED, MessageLevel.Cancel).FixMessage();
                throw;
            }
            catch (Exception)
            {
                new BaseException(Resources.IDS_MASTERDATA_CREATE_ERROR, MessageLevel.Cancel).FixMessage();
                throw;
            }
        }

        /// <summary>
        /// A non-success status shows the get-error message and returns (null, status). Callers can
        /// therefore tell a failed call (null) from an empty list.
        /// </summary>
        public (List<MasterDataEntityResponse> masterDataEntityResponses, System.Net.HttpStatusCode httpStatusCode) GetAllMasterData()
        {
            try
            {
                using (var client = new HttpClient() { Timeout = TimeSpan.FromDays(1) })
                {
                    HttpRequestMessage message = HttpMessageFactory.GenerateAuthorizedMessage(HttpMethod.Get, context.AccessToken, context.MasterDataEntityUrl);
                    var response = client.SendAsync(message).Result;

                    if (response.IsSuccessStatusCode)
                    {
                        return (JsonConvert.DeserializeObject<List<MasterDataEntityResponse>>(response.Content.ReadAsStringAsync().Result), response.StatusCode);
                    }
                    new BaseException(Resources.IDS_MASTERDATA_GET_ERROR, MessageLevel.Cancel).FixMessage();
                    return (null, response.StatusCode);
                }
            }
            catch (TaskCanceledException)
            {
                new BaseException(Resources.IDS_CANCELED, MessageLevel.Cancel).FixMessage();
                throw;
            }
            catch (Exception)
            {
                new BaseException(Resources.IDS_MASTERDATA_GET_ERROR, MessageLevel.Cancel).FixMessage();
                throw;
            }
        }

        /// <summary>
        /// The ArgumentException thrown by the id check lands in the general catch, so the
        /// get-error message is shown before it is rethrown. A non-success status returns null with
        /// no message.
        /// </summary>
        public MasterDataEntityResponse GetMasterData(string masterDataId)
        {
            try
            {
                if (string.IsNullOrEmpty(masterDataId))
                    throw new ArgumentException("Parameter not provided", nameof(masterDataId));
                // The id is appended to the entity base URL with a slash. For example, base
                // "api/masterdata" and id "42" give "api/masterdata/42".
                var url = $"{context.MasterDataEntityUrl}/{masterDataId}";
                using (var client = new HttpClient() { Timeout = TimeSpan.FromDays(1) })
                {
                    HttpRequestMessage message = HttpMessageFactory.GenerateAuthorizedMessage(HttpMethod.Get, context.AccessToken, url);
                    var response = client.SendAsync(message).Result;

                    if (response.IsSuccessStatusCode)
                    {
                        return JsonConvert.DeserializeObject<MasterDataEntityResponse>(response.Content.ReadAsStringAsync().Result);
                    }
                    return null;
                }
            }
            catch (TaskCanceledException)
            {
                new BaseException(Resources.IDS_CANCELED, MessageLevel.Cancel).FixMessage();
                throw;
            }
            catch (Exception)
            {
                new BaseException(Resources.IDS_MASTERDATA_GET_ERROR, MessageLevel.Cancel).FixMessage();
                throw;
            }
        }

        /// <summary>
        /// EnsureSuccessStatusCode throws HttpRequestException on any non-success status. The
        /// general catch reports it with the delete-error message and rethrows, so a normal return
        /// means the delete succeeded.
        /// </summary>
        public void DeleteMasterData(string masterDataId)
        {
            try
            {
                if (string.IsNullOrEmpty(masterDataId))
                    throw new ArgumentException("Parameter not provided", nameof(masterDataId));
                var url = $"{context.MasterDataEntityUrl}/{masterDataId}";
                using (var client = new HttpClient() { Timeout = TimeSpan.FromDays(1) })
                {
                    HttpRequestMessage message = HttpMessageFactory.GenerateAuthorizedMessage(HttpMethod.Delete, context.AccessToken, url);
                    var response = client.SendAsync(message).Result;
                    response.EnsureSuccessStatusCode();
                }
            }
            catch (TaskCanceledException)
            {
                new BaseException(Resources.IDS_CANCELED, MessageLevel.Cancel).FixMessage();
                throw;
            }
            catch (Exception)
            {
                new BaseException(Resources.IDS_MASTERDATA_DELETE_ERROR, MessageLevel.Cancel).FixMessage();
                throw;
            }
        }

        public List<MasterDataItemResponse> GetAllMasterDataItems(string masterDataEntityId)
        {
            try
            {
                using (var client = new HttpClient() { Timeout = TimeSpan.FromDays(1) })
                {
                    // The template's placeholder is replaced with the id. The id is not checked,
                    // and string.Replace with a null replacement removes the placeholder, so a
                    // null or empty id yields the template with that segment blank.
                    var url = context.MasterDataItemGetAllUrl.Replace("{masterDataEntityId}", masterDataEntityId);

                    HttpRequestMessage message = HttpMessageFactory.GenerateAuthorizedMessage(HttpMethod.Get, context.AccessToken, url);
                    var response = client.SendAsync(message).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        return JsonConvert.DeserializeObject<List<MasterDataItemResponse>>(response.Content.ReadAsStringAsync().Result);
                    }
                    return null;
                }
            }
            catch (TaskCanceledException)
            {
                new BaseException(Resources.IDS_CANCELED, MessageLevel.Cancel).FixMessage();
                throw;
            }
            catch (Exception)
            {
                new BaseException(Resources.IDS_MASTERDATA_GET_ERROR, MessageLevel.Cancel).FixMessage();
                throw;
            }
        }

        /// <summary>
        /// Unlike DeleteMasterData, every failure is shown and then swallowed, including the
        /// validation ArgumentException and a non-success status. The method returns normally
        /// either way.
        /// </summary>
        public void DeleteMasterDataItem(string masterDataEntityId, string masterDataItemId)
        {
            try
            {
                if (string.IsNullOrEmpty(masterDataEntityId))
                    throw new ArgumentException("Parameter not provided", nameof(masterDataEntityId));
                if (string.IsNullOrEmpty(masterDataItemId))
                    throw new ArgumentException("Parameter not provided", nameof(masterDataItemId));

                // Both placeholders are replaced in turn. For example, ids "e1" and "i7" fill a
                // template containing both placeholders with "e1" and "i7" in those positions.
                var url = context.MasterDataItemDeleteUrl.Replace("{masterDataEntityId}", masterDataEntityId).Replace("{masterDataItemId}", masterDataItemId);
                using (var client = new HttpClient() { Timeout = TimeSpan.FromDays(1) })
                {
                    HttpRequestMessage message = HttpMessageFactory.GenerateAuthorizedMessage(HttpMethod.Delete, context.AccessToken, url);
                    var response = client.SendAsync(message).Result;
                    response.EnsureSuccessStatusCode();
                }
            }
            catch (TaskCanceledException)
            {
                new BaseException(Resources.IDS_CANCELED, MessageLevel.Cancel).FixMessage();
            }
            catch (Exception)
            {
                new BaseException(Resources.IDS_MASTERDATA_DELETE_ERROR, MessageLevel.Cancel).FixMessage();
            }
        }

        /// <summary>
        /// Uploads several items in one multipart request. Every payload is validated before any
        /// file is read, so one incomplete payload stops the upload. Its ArgumentException is
        /// caught, shown as a warning, and null is returned. Null also comes back for a 401 that
        /// outlasts the retries, for any other non-success status, and for cancellation, so only a
        /// non-null result means success.
        /// </summary>
        public async Task<MasterDataItemsUploadResponse> MasterDataItemsFileUpload(List<MasterDataItemUploadPayload> payloads, Action<double> onProgress, CancellationToken cancellationToken)
        {
            try
            {
                foreach (MasterDataItemUploadPayload payload in payloads)
                {
                    CheckUploadParameters(payload);
                }

                // The delegate builds a new message and content on every attempt. An
                // HttpRequestMessage cannot be sent twice, and rebuilding also picks up the
                // refreshed token. Each retry re-reads all files from disk.
                var response = await SendMessageWithTokenRefreshAsync(() =>
                {
                    HttpRequestMessage message = HttpMessageFactory.GenerateAuthorizedMessage(HttpMethod.Post, this.context.AccessToken, this.context.MasterDataItemUploadUrl);
                    message.Content = BuildCreateMasterDataItemContent(payloads, onProgress, cancellationToken);
                    return message;
                }, cancellationToken);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<MasterDataItemsUploadResponse>(await response.Content.ReadAsStringAsync());
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    new BaseException($"Error. Invalid Token. Status code: {response.StatusCode}.", MessageLevel.Cancel).FixMessage();
                    return null;
                }
                else
                {
                    new BaseException($"Error. Status code: {response.StatusCode}.", MessageLevel.Cancel).FixMessage();
                    return null;
                }
            }
            catch (TaskCanceledException)
            {
                new BaseException(Resources.IDS_CANCELED, MessageLevel.Warning).FixMessage();
            }
            catch (Exception ex)
            {
                new BaseException(ex.Message, MessageLevel.Warning).FixMessage();
            }
            return null;
        }

        /// <summary>
        /// Fills both placeholders of the item SAS template and returns the SasUrl from the JSON
        /// body. CancellationToken.None is passed, so this request cannot be cancelled by the
        /// caller. Every failure path returns an empty string instead of throwing.
        /// </summary>
        public async Task<string> GetMasterDataItemDownloadUrl(string masterDataEntityId, string masterDataItemId)
        {
            try
            {
                if (string.IsNullOrEmpty(masterDataEntityId))
                    throw new ArgumentException("Parameter not provided", nameof(masterDataEntityId));
                if (string.IsNullOrEmpty(masterDataItemId))
                    throw new ArgumentException("Parameter not provided", nameof(masterDataItemId));

                var url = context.MasterDataItemGetSasUrl.Replace("{masterDataEntityId}", masterDataEntityId).Replace("{masterDataItemId}", masterDataItemId);

                var httpResponse = await SendMessageWithTokenRefreshAsync(() => HttpMessageFactory.GenerateAuthorizedMessage(HttpMethod.Get, this.context.AccessToken, url), CancellationToken.None);

                if (httpResponse.IsSuccessStatusCode)
                {
                    var stringContent = await httpResponse.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<SasResponse>(stringContent).SasUrl;
                }
                else if (httpResponse.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    new BaseException($"Error. Invalid Token. Status code: {httpResponse.StatusCode}.", MessageLevel.Cancel).FixMessage();
                    return string.Empty;
                }
                else
                {
                    new BaseException($"Error. Status code: {httpResponse.StatusCode}.", MessageLevel.Cancel).FixMessage();
                    return string.Empty;
                }
            }
            catch (TaskCanceledException)
            {
                new BaseException(Resources.IDS_CANCELED, MessageLevel.Warning).FixMessage();
            }
            catch (Exception ex)
            {
                new BaseException(ex.Message, MessageLevel.Warning).FixMessage();
            }
            return string.Empty;
        }

        /// <summary>
        /// Posts the DTO as JSON to the entity URL plus "/progress". The response is not inspected,
        /// so a non-success status other than 401 passes silently. Exceptions are shown but not
        /// rethrown.
        /// </summary>
        public async Task PostMasterDataProgressAsync(MasterDataPostProgressDto progressDto)
        {
            try
            {
                var url = $"{context.MasterDataEntityUrl}/progress";

                var response = await SendMessageWithTokenRefreshAsync(() =>
                {
                    HttpRequestMessage message = HttpMessageFactory.GenerateAuthorizedMessage(HttpMethod.Post, this.context.AccessToken, url);
                    message.Content = new StringContent(JsonConvert.SerializeObject(progressDto));
                    // MediaTypeWithQualityHeaderValue derives from MediaTypeHeaderValue, so it can
                    // be assigned as the content type.
                    message.Content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                    return message;
                }, CancellationToken.None);
            }
            catch (TaskCanceledException)
            {
                new BaseException(Resources.IDS_CANCELED, MessageLevel.Cancel).FixMessage();
            }
            catch (Exception ex)
            {
                new BaseException(ex.Message, MessageLevel.Cancel).FixMessage();
            }
        }
        /// <summary>
        /// The progress id is not validated; a null or empty id sends the DELETE to the entity URL
        /// plus "/progress/".
        /// </summary>
        public async Task DeleteMasterDataProgressAsync(string progressId)
        {
            try
            {
                var url = $"{context.MasterDataEntityUrl}/progress/{progressId}";

                var response = await SendMessageWithTokenRefreshAsync(() => HttpMessageFactory.GenerateAuthorizedMessage(HttpMethod.Delete, this.context.AccessToken, url), CancellationToken.None);
            }
            catch (TaskCanceledException)
            {
                new BaseException(Resources.IDS_CANCELED, MessageLevel.Cancel).FixMessage();
            }
            catch (Exception ex)
            {
                new BaseException(ex.Message, MessageLevel.Cancel).FixMessage();
            }
        }
        #endregion MasterData

        /// <summary>
        /// Sends the request built by createMessage and returns the first response that is not 401,
        /// or the last 401 once the retry count runs out.
        /// </summary>
        private async Task<HttpResponseMessage> SendMessageWithTokenRefreshAsync(Func<HttpRequestMessage> createMessage, CancellationToken cancellationToken)
        {
            HttpResponseMessage response = null;

            using (var httpClient = new HttpClient()
            { Timeout = TimeSpan.FromDays(1) })
            {
                // Example: if the server answers 401 three times and then 200, retries reaches 3
                // and the loop waits three times and refreshes three times (about 15 seconds). The
                // fourth send breaks out. If every answer is 401, there are ten sends, ten waits
                // and ten refreshes, and the tenth 401 is returned.
                int retries = 0;
                // Refresh the token and retry 10 times. Beyond this we are very likely experiencing a token issue.
                while (retries < 10)
                {
                    // a new request each time, carrying the current token
                    response = await httpClient.SendAsync(createMessage(), cancellationToken);
                    // Any status other than 401, success or failure, ends the loop. Only 401
                    // triggers a token refresh.
                    if (response.StatusCode != System.Net.HttpStatusCode.Unauthorized)
                    {
                        break;
                    }
                    retries++;
                    // Wait 5 seconds before sending request again.
                    await Task.Delay(5000);
                    // The delay is not given the cancellation token, so a cancellation is only
                    // observed at the next send.
                    await RefreshToken(response);

                    // Shown after every refresh, including the one that follows the tenth 401,
                    // just before the loop exits.
                    new BaseException($"Retry {retries}. Status code: {response.StatusCode}.", MessageLevel.Cancel).FixMessage();
                }
            }
            // The loop always runs at least once, so this is null only if the first send throws,
            // and then the exception propagates instead.
            return response;
        }

        /// <summary>
        /// Serializes the whole 401 response into an action named "GetRefreshedToken" and passes it
        /// to the JavaScript callback. Only a non-empty string result replaces context.AccessToken.
        /// Any other result leaves the old token for the next attempt.
        /// </summary>
        private async Task RefreshToken(HttpResponseMessage response)
        {
            if (this.callback == null)
            {
                new BaseException("Error. Callback function not defined.", MessageLevel.Cancel).FixMessage();
                return;
            }
            var actionResult = new EmanageActionResult(JsonConvert.SerializeObject(response), "GetRefreshedToken");
            var jsResponse = await this.callback.ExecuteAsync(actionResult.ToJson());

            if (!string.IsNullOrEmpty(jsResponse.Result as string))
            {
                this.context.AccessToken = jsResponse.Result as string;
            }
        }

        /// <summary>
        /// Checks the five required string fields in order and throws on the first missing one,
        /// using nameof, which gives just the member name, such as "FilePath". ShouldExtract and
        /// MasterDataOriginalName are not checked.
        /// </summary>
        private void CheckUploadParameters(MasterDataItemUploadPayload payload)
        {
            if (string.IsNullOrEmpty(payload.FilePath))
                throw new ArgumentException("Parameter not provided", nameof(payload.FilePath));
            if (string.IsNullOrEmpty(payload.MasterDataCategory))
                throw new ArgumentException("Parameter not provided", nameof(payload.MasterDataCategory));
            if (string.IsNullOrEmpty(payload.MasterDataItemPath))
                throw new ArgumentException("Parameter not provided", nameof(payload.MasterDataItemPath));
            if (string.IsNullOrEmpty(payload.MasterDataEntityId))
                throw new ArgumentException("Parameter not provided", nameof(payload.MasterDataEntityId));
            if (string.IsNullOrEmpty(payload.LastEdited))
                throw new ArgumentException("Parameter not provided", nameof(payload.LastEdited));
        }


        /// <summary>
        /// Each payload adds six text parts and one file part to a single multipart form. With two
        /// payloads every field name appears twice, grouped in payload order. Every file is read
        /// fully into memory. The progress callback and token are handed to the wrapping content.
        /// </summary>
        private ProgressableStreamContent BuildCreateMasterDataItemContent(List<MasterDataItemUploadPayload> payloads, Action<double> onProgress, CancellationToken cancellationToken)
        {
            MultipartFormDataContent content = new MultipartFormDataContent();
            foreach (MasterDataItemUploadPayload payload in payloads)
            {
                FileInfo fileInfo = new FileInfo(payload.FilePath);
                string filename = fileInfo.Name;

                byte[] data = File.ReadAllBytes(fileInfo.FullName);
                var byteArrayContent = new ByteArrayContent(data, 0, data.Length);

                content.Add(new StringContent(payload.MasterDataEntityId), "masterDataEntity");
                content.Add(new StringContent(payload.MasterDataCategory), "masterDataCategory");
                content.Add(new StringContent(payload.MasterDataItemPath), "masterDataItemPath");
                content.Add(new StringContent(payload.LastEdited), "lastEdited");
                content.Add(new StringContent(payload.ShouldExtract.ToString()), "shouldExtract");
                content.Add(new StringContent(payload.MasterDataOriginalName.ToString()), "masterDataOriginalName");
                content.Add(byteArrayContent, "file", filename);
            }

            return new ProgressableStreamContent(content, onProgress, cancellationToken);
        }

        /// <summary>
        /// Adds one "file" part per path, named after the file, with no other form fields. Each
        /// file is read fully into memory, and a path that cannot be read throws before anything is
        /// sent.
        /// </summary>
        private MultipartFormDataContent BuildPayloadToUpload(string[] filePaths)
        {
            MultipartFormDataContent content = new MultipartFormDataContent();
            foreach (string filePath in filePaths)
            {
                FileInfo fileInfo = new FileInfo(filePath);
                string filename = fileInfo.Name;

                byte[] data = File.ReadAllBytes(fileInfo.FullName);
                var byteArrayContent = new ByteArrayContent(data, 0, data.Length);
                content.Add(byteArrayContent, "file", filename);
            }

            return content;
        }
    }
}
