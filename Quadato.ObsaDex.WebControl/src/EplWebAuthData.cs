namespace Quadato.ObsaDex.WebControl
{
    public class EplWebAuthData
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string HostName { get; set; }
        public int Port { get; set; }
        public string Realm { get; set; }
        /// <summary>
        /// True if user pressed OK, all other states forces a cancel
        /// </summary>
        public bool DialogOk { get; set; }
    }
}
