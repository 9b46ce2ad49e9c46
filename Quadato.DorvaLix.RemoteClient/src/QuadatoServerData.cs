/*
 * Holds a server's address, port, install path, variant, version, process ID, bitness and an error
 * text, and is visible to COM. Both constructors call Clear first, so strings start empty, numbers
 * at zero and flags false. The process ID overload then sets only the process ID.
 */
using System.Runtime.InteropServices;

namespace Quadato.DorvaLix.RemoteClient
{
    [ComVisible(true)]
    public class QuadatoServerData
    {
        public QuadatoServerData()
        {
            Clear();
        }
        public QuadatoServerData(int nPID)
        {
            Clear();

            QuadatoProcessID = nPID;
        }
        public string ServerName { get; set; }
        public int ServerPort { get; set; }

        public string QuadatoPath { get; set; }
        public string QuadatoVariant { get; set; }
        public string QuadatoVersion { get; set; }
        /// <summary>
        /// Only code in this assembly can set the process ID and Is64Bit.
        /// </summary>
        public int QuadatoProcessID { get; internal set; }
        public bool Is64Bit { get; internal set; }
        public string ErrorMsg { get; set; }

        public void Clear()
        {
            ServerName = "";
            ServerPort = 0;
            QuadatoPath = "";
            QuadatoVariant = "";
            QuadatoVersion = "";
            QuadatoProcessID = 0;
            Is64Bit = false;
            ErrorMsg = "";
        }
    };

}
