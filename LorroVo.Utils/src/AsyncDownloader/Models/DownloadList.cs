using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace LorroVo.Utils.AsyncDownloader.Models
{
    /// <summary>
    /// The packages of the background download in their order.
    /// </summary>
    public class DownloadList : ObservableCollection<DownloadPackage>
    {
        /// <summary>
        /// Whether items marked optional are downloaded too.
        /// </summary>
        public bool DownloadOptional { get; set; }

        /// <summary>
        /// The next package waiting in the queue, null when none is left.
        /// </summary>
        public DownloadPackage GetItemToDownload()
        {
            return this.FirstOrDefault(p => p.DownloadStatus == DownloadPackage.Status.InQueue);
        }

        /// <summary>
        /// Size in bytes of the items of all packages; withoutLeftOptional leaves out optional items not downloaded.
        /// </summary>
        public long GetFilesSize(bool withoutLeftOptional)
        {
            return Size(this, withoutLeftOptional);
        }

        /// <summary>
        /// Size in bytes of the items of the packages having the status.
        /// </summary>
        public long GetFilesSize(DownloadPackage.Status status, bool withoutLeftOptional)
        {
            return Size(this.Where(p => p.DownloadStatus == status), withoutLeftOptional);
        }

        /// <summary>
        /// Number of items: with downloaded, only those of finished packages; else of all packages.
        /// </summary>
        public int GetNumberOfFiles(bool downloaded)
        {
            return this.Where(p => !downloaded || p.DownloadStatus == DownloadPackage.Status.Finished
                || p.DownloadStatus == DownloadPackage.Status.Skipped).Sum(p => p.Package.Items.Count);
        }

        private long Size(System.Collections.Generic.IEnumerable<DownloadPackage> packages, bool withoutLeftOptional)
        {
            long size;
            return packages.SelectMany(p => p.Package.Items)
                .Where(i => !(withoutLeftOptional && i.Optional && !DownloadOptional))
                .Sum(i => long.TryParse(i.Filesize, out size) ? size : 0);
        }
    }
}
