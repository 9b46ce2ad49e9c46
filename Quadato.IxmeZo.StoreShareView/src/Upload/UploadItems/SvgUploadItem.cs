/*
 * Uploads one SVG file through the shared HttpUploader under the object type "FILE". Each outcome
 * hook of UploadItem is wrapped so that a log entry is written before the base behaviour runs. The
 * base Process method calls ExecuteUpload, and the response check then chooses Succeed, Retry or
 * Fail.
 */
namespace Quadato.IxmeZo.StoreShareView.Upload.UploadItems
{
    using System;

    internal class SvgUploadItem : UploadItem
    {
        public SvgUploadItem(string fileName, HttpUploader httpUploader, object reference = null)
            : base(fileName, httpUploader, "FILE", reference)
        {
        }

        protected override void Fail()
        {
            this.LogFail();
            base.Fail();
        }

        protected override void Retry()
        {
            this.LogRetry();
            base.Retry();
        }

        protected override void Succeed()
        {
            this.LogSucceed();
            base.Succeed();
        }

        protected override void ExecuteUpload()
        {
            this.LogExecuteUpload();
            // The response is disposed once CheckResponseMessage has read its status, so the check
            // has to stay inside the using block.
            using (var response = this.httpUploader.UploadSvgFile(this.FileName))
            {
                this.CheckResponseMessage(response);
            }
        }

        protected override void OnUnexpectedError(Exception ex)
        {
            this.LogException(ex);
            base.OnUnexpectedError(ex);
        }
    }
}
