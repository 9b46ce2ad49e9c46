/*
 * Holds one address's connection details and its test outcome; only Connection and Message raise
 * PropertyChanged, so a bound view sees changes to them but not to Name, Host, Port, User or
 * Password.
 */
using System.ComponentModel;

namespace Quadato.QuariLio.EData
{
    /// <summary>
    /// One address the proxy settings dialog tests, with the result of its test.
    /// </summary>
    public class URL : INotifyPropertyChanged
    {
        private bool? mConnection;
        private string mMessage;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; set; }
        public string Host { get; set; }
        public int Port { get; set; }
        public string User { get; set; }
        public string Password { get; set; }

        public bool? Connection
        {
            get { return mConnection; }
            // The event fires on every set, even when the new value equals the old one.
            set { mConnection = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Connection")); }
        }

        public string Message
        {
            get { return mMessage; }
            set { mMessage = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Message")); }
        }
    }
}
