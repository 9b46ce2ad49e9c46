using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using LorroVo.Utils.AsyncDownloader.Models;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;

namespace LorroVo.Utils.AsyncDownloader.Commands
{
    /// <summary>
    /// A command of the background downloader's window.
    /// </summary>
    public abstract class DownloaderCommand : ICommand
    {
        protected readonly AsyncDownloader Downloader;

        protected DownloaderCommand(AsyncDownloader downloader)
        {
            Downloader = downloader;
        }

        public event System.EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public abstract void Execute(object parameter);

        /// <summary>
        /// The file the download state is stored in between sessions.
        /// </summary>
        protected static string StateFile
        {
            get { return Path.Combine(Path.GetTempPath(), "EDPAsyncDownloadState.xml"); }
        }
    }

    public class PauseCommand : DownloaderCommand
    {
        public PauseCommand(AsyncDownloader downloader) : base(downloader) { }

        public override void Execute(object parameter) { Downloader.PauseDownload(); }
    }

    public class ResumeCommand : DownloaderCommand
    {
        public ResumeCommand(AsyncDownloader downloader) : base(downloader) { }

        public override void Execute(object parameter) { Downloader.ResumeDownload(); }
    }

    public class CancelCommand : DownloaderCommand
    {
        public CancelCommand(AsyncDownloader downloader) : base(downloader) { }

        public override void Execute(object parameter)
        {
            Downloader.DownloadState.Cancelled = true;
            Downloader.CancelDownload();
            Downloader.CleanUp();
        }
    }

    /// <summary>
    /// Imports the downloaded packages through the host action "EDataImportAsyncDownloadAction".
    /// </summary>
    public class ImportCommand : DownloaderCommand
    {
        public ImportCommand(AsyncDownloader downloader) : base(downloader) { }

        public override void Execute(object parameter)
        {
            var manifest = new Manifest();
            manifest.ManifestPackages = Downloader.DownloadState.DownloadList
                .Where(p => p.DownloadStatus == DownloadPackage.Status.Finished || p.DownloadStatus == DownloadPackage.Status.Skipped)
                .Select(p => p.Package).ToList();
            var block = new ContextParameterBlock();
            block.Set("Manifest", manifest);
            var ctx = new ActionCallingContext();
            ctx.SetContextParameter(block);
            new CommandLineInterpreter().Execute("EDataImportAsyncDownloadAction", ctx);
            Downloader.CleanUp();
        }
    }

    public class StoreDownloadStateCommand : DownloaderCommand
    {
        public StoreDownloadStateCommand(AsyncDownloader downloader) : base(downloader) { }

        public override void Execute(object parameter)
        {
            File.WriteAllText(StateFile, Serializer.SerializeToString(Downloader.DownloadState));
        }
    }

    /// <summary>
    /// Restores a stored download state, renews its download links (host action "EDataUpdateDownloadStateLinksAction") and continues it.
    /// </summary>
    public class RestoreDownloadStateCommand : DownloaderCommand
    {
        public RestoreDownloadStateCommand(AsyncDownloader downloader) : base(downloader) { }

        public override void Execute(object parameter)
        {
            if (!File.Exists(StateFile))
                return;
            var state = Serializer.DeserializeFromFile<DownloadStateModel>(StateFile);
            var block = new ContextParameterBlock();
            block.Set("DownloadState", state);
            var ctx = new ActionCallingContext();
            ctx.SetContextParameter(block);
            new CommandLineInterpreter().Execute("EDataUpdateDownloadStateLinksAction", ctx);
            Downloader.StartRestoredDownload(state);
        }
    }
}
