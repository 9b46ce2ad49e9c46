/*
 * Pairs a package with its download status and raises PropertyChanged on every assignment to
 * either property, even when the value is unchanged, so bound views refresh.
 */
using System.ComponentModel;

namespace LorroVo.Utils.AsyncDownloader.Models
{
    public class DownloadPackage : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChangedEvent(string propertyName)
        {
            // Returns early when nothing has subscribed, so raising is never attempted on a null
            // handler.
            if (PropertyChanged == null)
                return;

            var e = new PropertyChangedEventArgs(propertyName);
            PropertyChanged(this, e);
        }
        /// <summary>
        /// Keeps outside code from creating an instance without a package.
        /// </summary>
        private DownloadPackage()
        {
        }
        public DownloadPackage(Package oPackage)
        {
            Package = oPackage;
            // No listener can be attached yet, so this event reaches nobody.
            DownloadStatus = Status.InQueue;
        }

        public Package Package
        {
            get { return _packageItem; }
            set
            {
                _packageItem = value;
                RaisePropertyChangedEvent("Package");
            }
        }
        public Status DownloadStatus
        {
            get { return _status; }
            set
            {
                _status = value;
                RaisePropertyChangedEvent("DownloadStatus");
            }
        }

        private Package _packageItem;
        private Status _status;

        /// <summary>
        /// InQueue is declared first, making it also the default value of _status.
        /// </summary>
        public enum Status { InQueue, InProgress, ErrorInvalidDownloadLink, ErrorInvalidChecksum, ErrorFileNotExist, Finished, Skipped }
    }
}
