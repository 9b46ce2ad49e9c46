/*
 * Queue item for the devices file of a project. The base class gets the label "DEVICES", each
 * status override logs before it calls the base, and ExecuteUpload sends the file with
 * HttpUploader.UploadDevices.
 */
using System;
using System.Net.Http;

namespace Quadato.IxmeZo.StoreShareView.Upload.UploadItems
{
    internal class DeviceUploadItem : UploadItem
    {
        public DeviceUploadItem(string fileName, HttpUploader httpUploader, object reference = null)
            : base(fileName, httpUploader, "DEVICES", reference)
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
            // The response is only used for CheckResponseMessage and is disposed afterwards.
            using (HttpResponseMessage response = httpUploader.UploadDevices(FileName))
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
