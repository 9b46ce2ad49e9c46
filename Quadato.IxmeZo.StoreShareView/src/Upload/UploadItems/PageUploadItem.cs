/*
 * Queue item for one project page, labeled "PAGE" in the base class, with a settable PageId.
 * Status overrides log first and then call the base, and ExecuteUpload sends the file through
 * HttpUploader.UploadPage.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json;

namespace Quadato.IxmeZo.StoreShareView.Upload.UploadItems
{
    internal class PageUploadItem : UploadItem
    {
        public PageUploadItem(string fileName, HttpUploader httpUploader, object reference = null)
            : base(fileName, httpUploader, "PAGE", reference)
        {
        }

        public string PageId { get; set; }

        protected override void Fail()
        {
            LogFail();
            base.Fail();
        }

        protected override void Retry()
        {
            LogRetry();
            base.Retry();
        }

        protected override void Succeed()
        {
            LogSucceed();
            base.Succeed();
        }

        protected override void ExecuteUpload()
        {
            LogExecuteUpload();
            // CheckResponseMessage evaluates the response before the using block disposes it.
            using (HttpResponseMessage response = httpUploader.UploadPage(FileName))
            {
                CheckResponseMessage(response);
            }
        }

        protected override void OnUnexpectedError(Exception ex)
        {
            LogException(ex);
            base.OnUnexpectedError(ex);
        }
    }
}
