/*
 * Queue item for the layout space file of a project, labeled "LAYOUT SPACES". The overrides log
 * each status change before they call the base, and ExecuteUpload sends the file through
 * HttpUploader.UploadLayoutSpaces.
 */
using System;
using System.Net.Http;

namespace Quadato.IxmeZo.StoreShareView.Upload.UploadItems
{
    internal class LayoutSpaceUploadItem : UploadItem
    {
        public LayoutSpaceUploadItem(string fileName, HttpUploader httpUploader, object reference = null)
            : base(fileName, httpUploader, "LAYOUT SPACES", reference)
        {
        }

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
            // The response is checked and then disposed by the using block.
            using (HttpResponseMessage response = httpUploader.UploadLayoutSpaces(FileName))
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
