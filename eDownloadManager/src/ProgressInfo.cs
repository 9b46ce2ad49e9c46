/*
 * Each setter stores its value, then raises PropertyChanged with the property's name; it raises
 * even when the value is unchanged, and nothing ties ProgressValue to ProgressMaximum.
 */
using System.ComponentModel;

namespace eDownloadManager
{
    public class ProgressInfo : INotifyPropertyChanged
    {
        private double d_Progress;
        private double d_Maximum;

        #region WPF Binding
        public double ProgressValue
        {
            get { return this.d_Progress; }
            // The name passed must match the property exactly, or bound views will not refresh.
            set { this.d_Progress = value; NotifyPropertyChange("ProgressValue"); }
        }
        public double ProgressMaximum
        {
            get { return this.d_Maximum; }
            set { this.d_Maximum = value; NotifyPropertyChange("ProgressMaximum"); }
        }

        #endregion
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChange(string sPropertyName)
        {
            // Skipped while nobody subscribes, since invoking a null delegate throws.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }

        #endregion
    }
}
