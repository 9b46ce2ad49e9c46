using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;

namespace Quadato.FileServer.Client
{
    /// <summary>
    /// I pulled this one from the Net, but put a doubt
    /// if the server address you get is really your server address
    /// I have change the code a little for other purposes<br/>
    /// network drvies are relativated to the user, so you must run using the servics user
    /// not as Administrator
    /// </summary>
    [ComVisible(false)]
    public static class UncPath
    {
        #region DllImports
        [DllImport("mpr.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int WNetGetConnection([MarshalAs(UnmanagedType.LPTStr)] string localName,
            [MarshalAs(UnmanagedType.LPTStr)] StringBuilder remoteName, ref int length);
        [DllImport("Shlwapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int PathIsUNC([MarshalAs(UnmanagedType.LPTStr)] string path);
        #endregion
        /// <summary>
        /// this takes a path D:\folder\file.exe and returns the UNC path for it.
        /// we have to resolve the path every time only if the very first call was on a mapped network drive
        /// </summary>
        /// <param name="sPath"></param>
        /// <returns></returns>
        public static string GetUncFromLocalPath(string sPath)
        {
            string sUncPath;

            if (PathIsUNC(sPath) == 0) //not a unc path yet
            {
                StringBuilder sb = new StringBuilder(256);
                int size = sb.Capacity;
                string sDrive = sPath.Substring(0, 2);  //e.g. c:

                int iResult = WNetGetConnection(sDrive, sb, ref size);

                StringBuilder sbNew = new StringBuilder(sPath);
                if (iResult == 0) //a mapped network drive, else keep the path
                    sbNew.Replace(sDrive, sb.ToString());
                sUncPath = sbNew.ToString();
            }
            else
            {
                sUncPath = sPath;  //it's already a UNC file path
            }

            return sUncPath;
        }


        /// <summary>
        /// this is not very useful for specific paths but shows you what machine on the network
        /// is sharing the path you pass.
        /// </summary>
        /// <param name="sPath"></param>
        /// <returns></returns>
        public static string GetUncServerPath(string sPath)
        {
            string serverName = "";  //no answer yet

            if (PathIsUNC(sPath) == 0) //not a unc path yet - right now it can only be a local or a mapped drive
            {
                StringBuilder sb = new StringBuilder(256);
                int size = sb.Capacity;

                WNetGetConnection(sPath.Substring(0, 2), sb, ref size);

                serverName = sb.ToString();

            }
            else
            {
                string[] serverparts = sPath.Split('\\');
                if (serverparts.Count() >= 4)  //at least 4 and hopefully not more
                {
                    serverName = @"\\" + serverparts[2] + @"\" + serverparts[3];
                }
            }

            return serverName;
        }

    }
}
