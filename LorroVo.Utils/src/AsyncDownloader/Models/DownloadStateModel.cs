using LorroVo.Utils.MVVM;
using System.Threading;

namespace LorroVo.Utils.AsyncDownloader.Models
{
    /// <summary>
    /// State of the background download: the packages, where they go, and whether it is paused or cancelled.
    /// </summary>
    public class DownloadStateModel : MVVMBase
    {
        private bool _paused = false;

        public object Locker { get; } = new object();

        public string DownloadDirectoryPath { get; set; }

        public DownloadList DownloadList { get; set; } = new DownloadList();

        public bool Cancelled { get; set; }

        /// <summary>
        /// Setting it wakes the download loops waiting on Locker, so a resume continues them.
        /// </summary>
        public bool Paused
        {
            get => _paused;
            set
            {
                lock (Locker)
                {
                    _paused = value;
                    Monitor.PulseAll(Locker);
                }
                NotifyPropertyChanged("Paused");
            }
        }
    }
}
