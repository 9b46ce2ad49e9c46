/*
 * Client for the e-stock web service and the blob storage it hands out. Each instance reads the
 * base address from settings, gets a bearer token once and sends blocking HTTP requests through
 * one HttpClient. The two Send methods return null and fill an error text instead of throwing, and
 * typed results are deserialized from JSON. EDZ bytes are either posted straight to a collection
 * or sent the blob way: GetSASToken, then CreateBlob, AppendBlock for each chunk, and UploadBlob
 * or UploadBlobToCollection to pass the blob name to the service.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using Quadato.DorvaLix.Base;
using Quadato.IdentityClient;
using Newtonsoft.Json;

namespace Quadato.IxmeZo.CPMSWebView
{
    /// <summary>
    /// Sets the client timeout: Default gets 100 seconds, and every other value gets no timeout.
    /// </summary>
    public enum RunningContext { Default, Download, Update, Upload }

    /// <summary>
    /// The e-stock service: collections of parts in the parts-management cloud, their entities, EDZ downloads and uploads
    /// (through blob storage named by a SAS token) and the user's data. Its address is the setting
    /// USER.PartsManagementGui.EStock.ServiceUrl; requests carry the token of the client "PartsManagementClient".
    /// </summary>
    class EStockService
    {
        public const string ServiceUrlSetting = "USER.PartsManagementGui.EStock.ServiceUrl";

        private readonly HttpClient m_client;
        private readonly string m_baseUrl;
        /// <summary>
        /// Last answer of GetSASToken, null until it succeeds; while null, IsLocalConnection is
        /// false and DeleteBlob sends nothing.
        /// </summary>
        private AnswerSASToken m_sasToken;

        private EStockService(RunningContext runningContext)
        {
            // Trimming and re-adding '/' turns both "x" and "x/" into "x/", so the relative paths
            // below join without a double slash.
            m_baseUrl = new Settings().GetStringSetting(ServiceUrlSetting, 0).TrimEnd('/') + "/";
            // downloads and uploads of whole collections take as long as they take
            m_client = new HttpClient { Timeout = runningContext == RunningContext.Default ? TimeSpan.FromSeconds(100) : Timeout.InfiniteTimeSpan };
            // The token is read only once, at construction; an empty token means requests go out
            // without an Authorization header.
            string token = EIdentityClientService.Instance.Value.GetAccessToken("PartsManagementClient").AccessToken;
            if (!string.IsNullOrEmpty(token))
                m_client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }

        public static EStockService Create(RunningContext runningContext)
        {
            return new EStockService(runningContext);
        }

        public Collection[] GetCollections(ref string error)
        {
            return Send<Collection[]>(HttpMethod.Get, "collections", null, ref error);
        }

        /// <summary>The (url-encoded) ids of the parts in the collection; null on error.</summary>
        public string[] GetCollectionEntitiesAsync(string collectionId, ref string error)
        {
            // The null-conditional passes null through when Send failed, leaving the reason in
            // error.
            return Send<CollectionEntityInfoResponse>(HttpMethod.Get, "collections/" + Uri.EscapeDataString(collectionId) + "/entities", null, ref error)?.entityIds;
        }

        public string GetCollectionLastModifiedDate(string collectionId)
        {
            string error = "";
            // Formatted with the round-trip "o" pattern; on failure this gives "" and the error
            // text is dropped.
            return Send<Collection>(HttpMethod.Get, "collections/" + Uri.EscapeDataString(collectionId), null, ref error)?.LastModifiedDate.ToString("o") ?? "";
        }

        /// <summary>The new collection's id as the service answers it (a JSON string).</summary>
        public string CreateNewCollectionAsync(string name, ref string error)
        {
            // Send<string> returns the raw body without JSON parsing; on failure this gives "".
            return Send<string>(HttpMethod.Post, "collections", Json(new { name }), ref error) ?? "";
        }

        public string DownloadPartsPartial(string collectionId, ref Progress progress, ref ResultInfo resultInfo, string language)
        {
            // An empty threshold still goes into the query, as "threshold=" with no value.
            return DownloadPartsPartial(collectionId, "", ref progress, ref resultInfo, language);
        }

        /// <summary>Downloads the collection's parts as an EDZ file (with a threshold: only when changed since then);
        /// returns its path, "" when there is nothing to download or on error (resultInfo.ErrorMessage).</summary>
        public string DownloadPartsPartial(string collectionId, string threshold, ref Progress progress, ref ResultInfo resultInfo, string language)
        {
            try
            {
                // All three query values are escaped; .Result blocks until the whole answer
                // arrives.
                HttpResponseMessage response = m_client.GetAsync(m_baseUrl + "collections/" + Uri.EscapeDataString(collectionId) + "/edz?threshold="
                    + Uri.EscapeDataString(threshold) + "&language=" + Uri.EscapeDataString(language)).Result;
                // The body is read before the status is checked, so on failure the service's own
                // text becomes the error message.
                byte[] data = response.Content.ReadAsByteArrayAsync().Result;
                if (!response.IsSuccessStatusCode)
                {
                    resultInfo.ErrorMessage = Encoding.UTF8.GetString(data);
                    return "";
                }
                // A successful empty answer means nothing to download; ErrorMessage stays
                // untouched, which tells this apart from an error.
                if (data.Length == 0)
                    return "";
                string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".edz");
                File.WriteAllBytes(file, data);
                return file;
            }
            catch (Exception e)
            {
                resultInfo.ErrorMessage = e.GetBaseException().Message;
                return "";
            }
        }

        public AnswerSASToken GetSASToken(ref string error)
        {
            // The assignment keeps the token, or null on failure, for later calls as well as
            // returning it.
            return m_sasToken = Send<AnswerSASToken>(HttpMethod.Get, "sastoken", null, ref error);
        }

        /// <summary>True when the service keeps no blob storage (its SAS token names none): EDZ files go to it directly.</summary>
        public bool IsLocalConnection()
        {
            return m_sasToken != null && string.IsNullOrEmpty(m_sasToken.url);
        }

        public void UploadToEStock(byte[] data, string collectionId, Progress progress, ref ResultInfo resultInfo, bool overwrite, string language)
        {
            // The bool is written as "True" or "False" in the query string.
            Upload("collections/" + Uri.EscapeDataString(collectionId) + "/edz?overwrite=" + overwrite + "&language=" + Uri.EscapeDataString(language),
                new ByteArrayContent(data), ref resultInfo);
        }

        /// <summary>Creates an empty append blob for an upload; gives its name and its address (with the token).</summary>
        public bool CreateBlob(AnswerSASToken sasToken, ref Progress progress, ref string blobName, ref string uri, ref string error)
        {
            // Each call makes a fresh name, so separate uploads get separate blobs.
            blobName = Guid.NewGuid() + ".edz";
            // The SAS token becomes the query string, so the address carries its own access rights
            // to the storage.
            uri = sasToken.url.TrimEnd('/') + "/" + blobName + "?" + sasToken.token;
            var request = new HttpRequestMessage(HttpMethod.Put, uri) { Content = new ByteArrayContent(new byte[0]) };
            // Asks the storage for an append blob, which AppendBlock then extends chunk by chunk.
            request.Headers.Add("x-ms-blob-type", "AppendBlob");
            // Send returns the body, even an empty one, for any success status, so true means the
            // blob was created.
            return Send(request, ref error) != null;
        }

        public void AppendBlock(string uri, ref Progress progress, ByteArrayContent content, ref string error)
        {
            // The uri already holds the SAS query, so the block operation is added with '&'.
            Send(new HttpRequestMessage(HttpMethod.Put, uri + "&comp=appendblock") { Content = content }, ref error);
        }

        public void DeleteBlob(string blobName)
        {
            string error = "";
            // Needs a token from GetSASToken; an empty name sends nothing, and any error is
            // ignored.
            if (m_sasToken != null && blobName.Length > 0)
                Send(new HttpRequestMessage(HttpMethod.Delete, m_sasToken.url.TrimEnd('/') + "/" + blobName + "?" + m_sasToken.token), ref error);
        }

        public void UploadBlob(string blobName, ref Progress progress, ref ResultInfo resultInfo, string dataSourceName, int dataSourceType, string language)
        {
            Upload("upload", Json(new { blobName, dataSourceName, dataSourceType, language }), ref resultInfo);
        }

        public void UploadBlobToCollection(string blobName, string collectionId, ref Progress progress, ref ResultInfo resultInfo, string dataSourceName, int dataSourceType, string language)
        {
            Upload("collections/" + Uri.EscapeDataString(collectionId) + "/upload", Json(new { blobName, dataSourceName, dataSourceType, language }), ref resultInfo);
        }

        public UserInfo GetUserInfo()
        {
            string error = "";
            return Send<UserInfo>(HttpMethod.Get, "user", null, ref error);
        }

        public string GetOrganization()
        {
            string error = "";
            return Send<Organization>(HttpMethod.Get, "organization", null, ref error)?.Name ?? "";
        }

        public string GetUserRole(ref string error)
        {
            return Send<UserRole>(HttpMethod.Get, "user/role", null, ref error)?.Name ?? "";
        }

        public string getbaseUrlForApps()
        {
            return m_baseUrl;
        }

        private void Upload(string path, HttpContent content, ref ResultInfo resultInfo)
        {
            string error = "";
            // On failure the caller's resultInfo is kept and only its ErrorMessage is set; on
            // success it is replaced by the service's answer.
            resultInfo = Send<ResultInfo>(HttpMethod.Post, path, content, ref error) ?? resultInfo;
            if (error.Length > 0)
                resultInfo.ErrorMessage = error;
        }

        private static StringContent Json(object value)
        {
            return new StringContent(JsonConvert.SerializeObject(value), Encoding.UTF8, "application/json");
        }

        private T Send<T>(HttpMethod method, string path, HttpContent content, ref string error) where T : class
        {
            string body = Send(new HttpRequestMessage(method, m_baseUrl + path) { Content = content }, ref error);
            // A null body gives null; for T string the body is returned as is, and any other T is
            // parsed from JSON.
            return body == null ? null : typeof(T) == typeof(string) ? (T)(object)body : JsonConvert.DeserializeObject<T>(body);
        }

        /// <summary>The answer's body; null on error (error: the service's answer or the failure).</summary>
        private string Send(HttpRequestMessage request, ref string error)
        {
            try
            {
                // Blocks until the response arrives; a timeout or network failure throws, and the
                // innermost message becomes the error.
                HttpResponseMessage response = m_client.SendAsync(request).Result;
                string body = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                    return body;
                // An empty error body falls back to the status text, e.g. "Not Found" for a 404.
                error = body.Length > 0 ? body : response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
            }
            return null;
        }
    }
}
