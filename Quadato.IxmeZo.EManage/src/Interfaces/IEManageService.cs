/*
 * Declares the calls made to the remote service: file downloads with progress and start callbacks,
 * project URL lookup and upload, and master data work on entities, items and progress records.
 * Entity and item calls take string ids and return deserialized response models. The item file
 * upload reports progress as a double and honours a CancellationToken.
 */
using Quadato.IxmeZo.EManage.Models.MasterData;
using Quadato.IxmeZo.EManage.Utilities;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Quadato.IxmeZo.EManage.Interfaces
{
    public interface IEManageService
    {
        /// <summary>
        /// Async and blocking download variants take the same arguments, so callers choose the form
        /// without changing the callbacks they pass.
        /// </summary>
        Task DownloadFileAsync(string downloadUrl, string downloadPath, HttpClientDownloadWithProgress.ProgressChangedHandler progressCallback, HttpClientDownloadWithProgress.OnDownloadStartHandler downloadStartCallback, CancellationToken cancellationToken);
        void DownloadFile(string downloadUrl, string downloadPath, HttpClientDownloadWithProgress.ProgressChangedHandler progressCallback, HttpClientDownloadWithProgress.OnDownloadStartHandler downloadStartCallback, CancellationToken cancellationToken);
        string GetProjectDownloadUrl();
        HttpResponseMessage UploadToProjectStore(string[] filePaths);
        (MasterDataEntityResponse masterDataEntityResponse, HttpStatusCode httpStatusCode) CreateMasterData(string name);

        (List<MasterDataEntityResponse> masterDataEntityResponses, HttpStatusCode httpStatusCode) GetAllMasterData();

        MasterDataEntityResponse GetMasterData(string masterDataId);

        void DeleteMasterData(string masterDataId);

        List<MasterDataItemResponse> GetAllMasterDataItems(string masterDataEntityId);

        void DeleteMasterDataItem(string masterDataEntityId, string masterDataItemId);

        /// <summary>
        /// Sends several payloads in one call; the returned response lists the items the service
        /// reports back.
        /// </summary>
        Task<MasterDataItemsUploadResponse> MasterDataItemsFileUpload(List<MasterDataItemUploadPayload> payloads, System.Action<double> onProgress, System.Threading.CancellationToken cancellationToken);
        Task<string> GetMasterDataItemDownloadUrl(string masterDataEntityId, string masterDataItemId);

        /// <summary>
        /// Progress records are posted and later deleted by their progress id.
        /// </summary>
        Task PostMasterDataProgressAsync(MasterDataPostProgressDto progressDto);
        Task DeleteMasterDataProgressAsync(string progressId);
   }
}
