using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.SOA.Utils;

namespace LorroVo.Utils.AsyncDownloader
{
    /// <summary>
    /// Starts the background download of the manifest in the context parameter "Manifest".
    /// </summary>
    class EDPStartAsyncDownloadAction : IEplAction
    {
        private static AsyncDownloader mDownloader;

        internal static AsyncDownloader Downloader
        {
            get
            {
                if (mDownloader == null)
                {
                    mDownloader = new AsyncDownloader();
                    mDownloader.DownloadState.DownloadDirectoryPath = TempFile.getTempDir("eic.asyncdownload.");
                }
                return mDownloader;
            }
        }

        public bool Execute(ActionCallingContext oActionCallingContext)
        {
            object manifest = null;
            ContextParameterBlock block = oActionCallingContext.GetContextParameter();
            if (block == null || !block.Get("Manifest", ref manifest))
                return false;
            Downloader.AddToDownloadAsync(manifest as Manifest);
            return true;
        }

        public void GetActionProperties(ref ActionProperties actionProperties)
        {
        }

        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            Name = GetType().Name;
            Ordinal = 20;
            return true;
        }
    }
}
