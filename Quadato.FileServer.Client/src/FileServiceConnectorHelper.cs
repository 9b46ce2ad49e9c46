using System;
using System.ServiceModel;
using System.ServiceModel.Discovery;
using Quadato.FileServer.Client.EFileService;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.InteropServices;

namespace Quadato.FileServer.Client
{
    /// <summary>
    /// helper methods
    /// </summary>
    [ComVisible(false)]
    public static class FileServiceConnectorHelper
    {
        #region Fields
        /// <summary>
        /// the file service host for the first found file service
        /// </summary>
        private static string sFileServiceHost = "";
        /// <summary>
        /// log path for the custom error routine
        /// </summary>
        private static string strLogFilePath = string.Empty;
        #endregion Fields
        /// <summary>
        /// all discovered file services
        /// </summary>
        private static Collection<EndpointAddress> cEndpointAddresses = new Collection<EndpointAddress>();
        # region Services
        /// <summary>
        /// the file service host for the first found file service
        /// </summary>
        public static string FileServiceHost
        {
            get { return sFileServiceHost; }
            set { sFileServiceHost = value; }
        }

        /// <summary>
        /// get all found endpoints at startup or reset them
        /// </summary>
        public static Collection<EndpointAddress> EndpointAddresses
        {
            get
            {
                return cEndpointAddresses;
            }
            set { cEndpointAddresses = value; }
        }


        /// <summary>
        /// find endpoints for the file service, fill them into the static object  EndpointAddresses <br/>
        /// this method has a side effect: it determines the file server paths, you access with the UNC
        /// file Service
        /// </summary>
        /// <returns>the endpoint address of the first found file service, if you need all found endpoint 
        /// change the address in client object after intializung and call open again, because open uses
        /// the nw address</returns>
        public static EndpointAddress FindServiceAdress()
        {
            
            DiscoveryClient discoveryClient = new DiscoveryClient(new UdpDiscoveryEndpoint());
            FindCriteria findCriteria = new FindCriteria(typeof(Quadato.FileServer.Client.EFileService.IFileService));

            FindResponse findResponse = discoveryClient.Find(findCriteria);

            if (findResponse.Endpoints.Count > 0)
            {
                foreach (EndpointDiscoveryMetadata ep in findResponse.Endpoints)
                {
                    cEndpointAddresses.Add(ep.Address);
                }
                FileServiceConnectorHelper.FileServiceHost = findResponse.Endpoints[0].Address.Uri.DnsSafeHost;
                return findResponse.Endpoints[0].Address;
            }

            return null;

        }

        /// <summary>
        /// to determine if the server path is on the file server
        /// </summary>
        /// <param name="sPath"></param>
        /// <returns></returns>
        public static bool isPathOnHost(string sPath)
        {
            bool fOk = false;
            if (string.Compare(sPath, 2, sFileServiceHost + "\\", 0, sFileServiceHost.Length + 1, true) == 0)
            {
                //found: this path is on the file Service host
                fOk = true;
            }
            return fOk;
        }
        /// <summary>
        /// Log file path to use.  This was used in testing DCOM errors.
        /// </summary>
        /// <returns></returns>
        private static string GetLogFilePath()
        {
            try
            {
                string Path = System.IO.Path.GetTempPath() + "\\\\" + "QuadatoFileService.log"; ;

                if (File.Exists(Path))// exists
                {
                    return Path;
                }
                else //doesn't exist
                {
                    //create it empty
                    if (!CheckDirectory(Path))
                        return string.Empty;

                    FileStream tempFileStream = new FileStream(Path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                    tempFileStream.Close();
                    return Path;
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// validate the log directory existence and create if necessary.
        /// </summary>
        /// <param name="strLogPath"></param>
        /// <returns></returns>
        private static bool CheckDirectory(string strLogPath)
        {
            try
            {
                int index = strLogPath.Trim().LastIndexOf("\\");
                string folderPath = strLogPath.Trim().Substring(0, index);

                if (!Directory.Exists(folderPath))
                    Directory.CreateDirectory(folderPath);	//create directory for logging.

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// For debugging only, will produce a log of dcom service comm errors.
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool CustomErrorRoutine(string message)
        {
            string strLogPath = string.Empty;

            if (strLogFilePath.Equals(string.Empty))
            {
                strLogPath = GetLogFilePath();
            }
            else
            {
                //	If the file or directory has been deleted then just recreate it
                if (!File.Exists(strLogFilePath))
                {
                    if (!CheckDirectory(strLogFilePath))
                        return false;

                    FileStream tempFileStream = new FileStream(strLogFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                    tempFileStream.Close();
                }

                strLogPath = strLogFilePath;
            }

            StreamWriter streamWriter = new StreamWriter(strLogPath, true);

            streamWriter.WriteLine(message);
            streamWriter.Flush();
            streamWriter.Close();
            return true;
        }
        #endregion
    }
}
