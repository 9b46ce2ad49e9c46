/*
 * Keeps an on-by-default auto-update flag and raises PropertyChanged on every assignment so bound
 * WPF controls refresh.
 */
using System.ComponentModel;

namespace eDownloadManager
{
    public class AutoUpdateInfo : INotifyPropertyChanged
    {
        public bool IsAutoUpdateEnabled { 
            get { return m_bIsAutoUpdateEnabled; } 
            set  
            { 
                m_bIsAutoUpdateEnabled = value;
                // Fires even when the assigned value equals the current one.
                NotifyPropertyChange("IsAutoUpdateEnabled"); 
            } 
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChange(string sPropertyName)
        {
            // The event is null without subscribers, so raising is skipped then.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }

        private bool m_bIsAutoUpdateEnabled = true;
    }
}
