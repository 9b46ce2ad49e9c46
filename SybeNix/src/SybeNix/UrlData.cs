/*
 * One URL reservation: service, host and port make up its URL, Users are the accounts allowed on
 * it. A reserved entry (one the reservation store holds, as Load makes them) keeps the URL and
 * users it had when it joined the collection, so Save can tell what changed.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace SybeNix
{
    public class UrlData : INotifyPropertyChanged
    {
        private string m_strService = "";
        private string m_strHost = "";
        private int m_iPort;
        private string m_strErrorMessage = "";
        private User m_SelectedUser;

        public UrlData(bool bReserved)
        {
            Reserved = bReserved;
        }

        /// <summary>
        /// True while the reservation store holds this entry under ReservedUrl with ReservedUsers.
        /// </summary>
        public bool Reserved { get; internal set; }
        internal string ReservedUrl;
        internal string ReservedUsers;

        /// <summary>
        /// "http" unless Load read another scheme from the store.
        /// </summary>
        internal string Scheme = "http";

        public string Service
        {
            get => m_strService;
            set { m_strService = value; NotifyPropertyChanged(); NotifyPropertyChanged(nameof(URL)); }
        }

        public string Host
        {
            get => m_strHost;
            set { m_strHost = value; NotifyPropertyChanged(); NotifyPropertyChanged(nameof(URL)); }
        }

        public int Port
        {
            get => m_iPort;
            set { m_iPort = value; NotifyPropertyChanged(); NotifyPropertyChanged(nameof(URL)); }
        }

        /// <summary>
        /// e.g. http://+:8080/Service/; a reservation without service ends after the port.
        /// </summary>
        public string URL => $"{Scheme}://{Host}:{Port}/" + (string.IsNullOrEmpty(Service) ? "" : Service + "/");

        public string ErrorMessage
        {
            get => m_strErrorMessage;
            set { m_strErrorMessage = value; NotifyPropertyChanged(); }
        }

        public ObservableCollection<User> Users { get; } = new ObservableCollection<User>();

        public User SelectedUser
        {
            get => m_SelectedUser;
            set { m_SelectedUser = value; NotifyPropertyChanged(); }
        }

        internal string UserNames => string.Join(";", Users.Select(user => user.Name));

        /// <summary>
        /// The reason this entry can't be reserved, or "" when it can.
        /// </summary>
        internal string Check()
        {
            if (string.IsNullOrWhiteSpace(Host))
            {
                return "Host darf nicht leer sein.";
            }
            return Port < 1 || Port > 65535 ? "Port Auseerhalb des erlaubten Bereichs." : "";
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
