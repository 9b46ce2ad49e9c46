using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Quadato.FileServer.Client.EFileService;
using System.IO;
using System.Text;
using System.ServiceModel;
using System.ServiceModel.Discovery;


namespace Quadato.FileServer.Client
{
    /// <summary>
    /// a file service client to copy file and folders
    /// you find the FileServices with matching contract by UDP broadcast
    /// this object caches the first found Services and will reuse them if they are up
    /// all subsequent operations where both paths are on the same UNC server will
    /// use the choice
    /// remote operations will be done over a Service, local operations will use
    /// file system calls
    /// </summary>
    public class FileServiceConnector
    {
        # region Fields
        Stopwatch s = new Stopwatch();

        /// <summary>
        /// the last service host we contacted
        /// </summary>
        private string sLastFileServiceHost = "";
        /// <summary>
        /// contain the error state of the last method
        /// </summary>
        private string sErrorText = "";
        /// <summary>
        /// all discovered file services
        /// </summary>
        private static Collection<EndpointAddress> cEndpointAddresses = new Collection<EndpointAddress>();

        private EndpointAddress eaFileService;
        private FileServiceClient cClient;

        #endregion

        #region Properties
        /// <summary>
        /// access the one and only error text, with a null string you reset the text
        /// </summary>
        public string ErrorText
        {
            get { return sErrorText; }
            set
            {
                sErrorText = value;
            }
        }

        #endregion
        #region Services
        /// <summary>
        /// init at startup and return all known file servers in a collection
        /// if you go back later, his method will do no harm
        /// and just return the file services
        /// pass an empty collection and it will search
        /// pass a filled collection, the Endpoints will be set as file server
        /// </summary>
        /// <param name="cAddreses">all the found service hosts</param>
        /// <returns>true if no error occured, false otherwise, the text about error conditions is in string ErrorText</returns>
        public bool InitFileService(ref Collection<string> cAddreses)
        {
            bool fOk = true;
            sErrorText = "";

            try
            {
                //send UDP Broadcast
                if (cAddreses.Count == 0)
                {
                    eaFileService = FileServiceConnectorHelper.FindServiceAdress();

                    //get file service endpoints to connsole
                    cEndpointAddresses = FileServiceConnectorHelper.EndpointAddresses;
                    foreach (EndpointAddress ea in cEndpointAddresses)
                    {
                        cAddreses.Add(ea.ToString());
                    }
                }
                else //you set the end point addresses
                {
                    //create Endpointaddresses
                    foreach (string s in cAddreses)
                    {
                        cEndpointAddresses.Add(new EndpointAddress(s));
                    }
                    FileServiceConnectorHelper.EndpointAddresses = cEndpointAddresses;
                    //set the last used one as endpoint address
                    eaFileService = new EndpointAddress(cAddreses[0]);
                    FileServiceConnectorHelper.FileServiceHost = eaFileService.Uri.DnsSafeHost;


                }
                if (eaFileService == null)
                {
                    fOk = false;
                }
                else //connect Client and open  afile Service
                {
                    cClient = new FileServiceClient();
                    cClient.Endpoint.Address = eaFileService;
                    cClient.Open();
                    sLastFileServiceHost = eaFileService.Uri.DnsSafeHost;
                }
            }
            catch (Exception ex)
            {
                fOk = false;
                sErrorText = "InitFileService: " + ex.Message;
            }

            return fOk;
        }

        /// <summary>
        /// opoerates only if the both paths are UNC paths  (\\myserver\path) <br/>
        /// file copy will only work only if both paths are on the same UNC server
        /// if both path are on the same file Servrer then the file service is queried if the server host matches
        /// this method asks the file service if he is on the same name as any of the paths
        /// if file service is false then return just true if servers on both Paths are the same
        /// it will return true if the file service on one of the paths is running (false if the service is on a path but he stopped) 
        /// with file service: it returns true if sPathTwo == sPathOne
        /// in any case it is assumed that the FileService at the first position is opened
        /// as client connection with the Endpoint address of this first previously found service
        /// if sPathTwo is matching to any service endpoint, then this one is open for subsequetn copy operations
        /// remember: you access remote files server only over unc paths (server>\>share>\path)
        /// this method is used internally to make an even faster decision if remote copy operations
        /// are possible and we have to switch from network client operations to service operations
        /// </summary>
        /// <param name="sPathOne">local (server\share\path) or UNC (\\server\share\path) for one test path</param>
        /// <param name="sPathTwo">local (server\share\path) or UNC (\\server\share\path) for one test path</param>
        /// <param name="fTestFileService">true if the fileservice servers are queried</param>
        /// <returns>true if both paths are on the same UNC file server</returns>
        private bool AreBothPathsOnSameServerBase(string sPathOne, string sPathTwo, bool fTestFileService)
        {
            bool fOk = false;
            string sServerOne = UncPath.GetUncServerPath(sPathOne);
            string sServerTwo = UncPath.GetUncServerPath(sPathTwo);
            if (sServerOne != "" && sServerTwo != "" && sServerOne == sServerTwo)
            {
                if (fTestFileService == false)
                {
                    fOk = true;
                }
                else
                {
                    fOk = FileServiceConnectorHelper.isPathOnHost(sServerOne);
                    foreach (EndpointAddress ea in cEndpointAddresses)
                    {
                        string serviceHost = ea.Uri.DnsSafeHost;
                        if (String.Compare(sServerOne, 2, serviceHost + "\\", 0, serviceHost.Length + 1, true) == 0)
                        {
                            //found: this service host name is found in the local service cache
                            //set endpointaddress
                            if (serviceHost != sLastFileServiceHost)
                            {
                                if (cClient.State == System.ServiceModel.CommunicationState.Opened)
                                {
                                    cClient.Abort();
                                }

                                cClient = new FileServiceClient();
                                eaFileService = ea;
                                cClient.Endpoint.Address = ea;
                                sLastFileServiceHost = serviceHost;
                            }
                        }
                    }
                }
            }
            return fOk;
        }

        /// <summary>
        /// file copy will only work only if both paths are on the same UNC file server
        /// this method tests only without the file services if copy wll work
        /// it will return true if this both pathes are UBC Paths
        /// the UNC server name is the same for both paths
        /// </summary>
        /// <param name="sPathOne">local (server\share\path) or UNC (\\server\share\path) for one test path</param>
        /// <param name="sPathTwo">local (server\share\path) or UNC (\\server\share\path) for one test path</param>
        /// <returns>true if both paths are on the same UNC file server</returns>
        public bool AreBothPathsOnSameServer(string sPathOne, string sPathTwo)
        {
            return AreBothPathsOnSameServerBase(sPathOne, sPathTwo, false);
        }

        /// <summary>
        /// opoerates only if the both paths are UNC paths  (\\myserver\path) <br/>
        /// if both path are on the same file Servrer then the file service is queried if the server host matches
        /// this method asks the file service if he is on the same name as any of the paths
        /// it returns true if sPathTwo == sPathOne
        /// in any case it is assumed that the FileService at the first position is opened
        /// as client connection with the Endpoint address of this first previously found service
        /// if sPathTwo is matching to any service endpoint, then this one is open for subsequent copy operations
        /// remember: you access remote files only over unc paths (server>\share\path)
        /// this method is not required for file service access but useful if you want to make a deciion in the client app
        /// wich method you would like to choose to access files or directories, If you call the copy functions and
        /// one of the service is not running then you switch to the client befor this procedure is done internally anyway
        /// but for performance reasons you may set your client decission to the file service
        /// so you make a decission to do copy directly without any switching, what can consume an amount of time if many files will be copied
        /// </summary>
        /// <param name="sPathOne">local (server\share\path) or UNC (\\server\share\path) for one test path</param>
        /// <param name="sPathTwo">local (server\share\path) or UNC (\\server\share\path) for one test path</param>
        /// <returns>true if both paths are on the same UNC file server</returns>
        public bool AreBothPathsOnSameServerWithService(string sPathOne, string sPathTwo)
        {
            return AreBothPathsOnSameServerBase(sPathOne, sPathTwo, true);
        }

        /// <summary>
        /// to access the log functionality
        /// </summary>
        /// <param name="sMessage"></param>
        public void WriteLog(string sMessage)
        {
            FileServiceConnectorHelper.CustomErrorRoutine(sMessage);
        }
        #endregion
        #region copy
        /// <summary>
        /// call if you want to copy one directory
        /// if fOverwrite you may overwrite an existing file, if not.. you may not
        /// the paths must be UNC file paths (\\myServer\MyShare\path...<br/>
        /// 
        /// if you store the path to a network share on a local drive so 
        /// you have a path z:\path...
        /// your code must translate this to UNC automatically, because
        /// in the service environment your network share is only mapped network shares
        /// of the services user netsession
        /// 
        /// also admin shares like       d$\path...
        /// must be mapped to       \\myServer\d$\path...
        /// 
        /// in case of an error the text of any raised exception is stored in the
        /// object property sErrorText
        /// 
        /// the return code is 0 for success or any other number
        /// </summary>
        /// <param name="sTo">the UNC path for a directory</param>
        /// <param name="sFrom">the UNC path for a directory</param>
        /// <param name="fOverwrite">flag, indicating whether the file can be overwritten if it exists. true if the file can be overwritten; otherwise, false.</param>
        /// <param name="fCommError">true if the copy was done locally because of a communication error</param>
        /// <returns>the errorcode, 0=succes</returns>
        public long doCopyDirectory(string sTo, string sFrom, bool fOverwrite, ref bool fCommError)
        {
            long lErrorCode = 0;
            fCommError = false;
            sErrorText = "";
            try
            {
                string sToUnc = UncPath.GetUncFromLocalPath(sTo);
                string sFromUnc = UncPath.GetUncFromLocalPath(sFrom);

                if (AreBothPathsOnSameServerWithService(sFromUnc, sToUnc))
                {
                    //doing this folder copy operation on the same server and
                    //files on different shares is much faster than going local and
                    //over the network
                    try
                    {
                        if (cClient.State == CommunicationState.Closed)
                        {
                            cClient = new FileServiceClient();
                            cClient.Endpoint.Address = eaFileService;
                        }
                        lErrorCode = cClient.CopyOneDirectory(sToUnc, sFromUnc, fOverwrite);
                    }
                    //service not accessiobale during call, fall back, do it local
                    catch (Exception ex)
                    {
                        lErrorCode = doCopyDirectoryWithoutService(sTo, sFrom, fOverwrite);
                        fCommError = true;
                        if (cClient.State == CommunicationState.Faulted)
                        {
                            cClient.Abort();
                        }
                        sErrorText = "doCopyDirectory: " + ex.Message;
                    }
                }
                else //files not on same computer or (say file copy on same box)
                //just doing all without service
                {
                    lErrorCode = doCopyDirectoryWithoutService(sTo, sFrom, fOverwrite);
                }
            }
            catch (Exception ex)
            {
                lErrorCode = 98;
                sErrorText = "doCopyFile: " + ex.Message;
            }
            return lErrorCode;

        }

        /// <summary>
        /// internal use: called from doCopyDirectory
        /// only the call for no service , called as fallback if remote service was down
        /// </summary>
        /// <param name="sTo"></param>
        /// <param name="sFrom"></param>
        /// <param name="fOverwrite"></param>
        /// <returns></returns>
        public long doCopyDirectoryWithoutService(string sTo, string sFrom, bool fOverwrite)
        {
            long lErrorCode = 0;

            try
            {
                foreach (var FileInThere in Directory.GetFiles(sFrom, "*.*", SearchOption.AllDirectories))
                {
                    //step 1: build destination file path
                    StringBuilder sbFileTo = new StringBuilder(FileInThere);
                    sbFileTo.Replace(sFrom, sTo);

                    //if directory does not exist, create it
                    string sTargetDirectory = Path.GetDirectoryName(sbFileTo.ToString());
                    if (!string.IsNullOrEmpty(sTargetDirectory) && !Directory.Exists(sTargetDirectory))
                    {
                        Directory.CreateDirectory(sTargetDirectory);
                    }

                    //step 2: copy file
                    FileInfo info = new FileInfo(FileInThere);
                    info.CopyTo(sbFileTo.ToString(), fOverwrite);
                }
            }
            catch (Exception ex)
            {
                lErrorCode = 1;
                sErrorText = "doCopyDirectoryWithoutService: " + ex.Message;
            }
            return lErrorCode;
        }

        /// <summary>
        /// call if you want to copy one file
        /// if fOverwrite you may overwrite an existing file, if not.. you may not
        /// the paths can be UNC file paths (\\myServer\MyShare\path...<br/>
        /// or a local path already mapped (d:\path...)
        /// if you store the path to a network share on a local drive so 
        /// you have a path z:\path...
        /// your code must translate this to UNC automatically, because
        /// in the service environment your network share is only mapped network shares
        /// of the services user netsession
        /// 
        /// also admin shares like       d$\path...
        /// must be mapped to       \\myServer\d$\path...
        /// 
        /// in case of an error the text of any raised exception is stored in the
        /// object property sErrorText
        /// 
        /// the return code is 0 for success or any other number
        /// </summary>
        /// <param name="sTo">the UNC or local path for a file</param>
        /// <param name="sFrom">the UNC or local path for a file</param>
        /// <param name="fOverwrite">flag, indicating whether the file can be overwritten if it exists. true if the file can be overwritten; otherwise, false.</param>
        /// <param name="fCommError">true if the copy was done locally because of a communication error</param>
        /// <returns>the errorcode, 0=success</returns>
        public long doCopyFile(string sTo, string sFrom, bool fOverwrite, ref bool fCommError)
        {
            long lErrorCode = 0;
            fCommError = false;
            sErrorText = "";
            try
            {
                string sToUnc = UncPath.GetUncFromLocalPath(sTo);
                string sFromUnc = UncPath.GetUncFromLocalPath(sFrom);

                if (AreBothPathsOnSameServerWithService(sFromUnc, sToUnc))
                {
                    //doing this file copy operation on the same server and
                    //files on different shares is much faster than going local and
                    //over the network
                    try
                    {
                        if (cClient.State == CommunicationState.Closed)
                        {
                            cClient = new FileServiceClient();
                            cClient.Endpoint.Address = eaFileService;
                        }
                        lErrorCode = cClient.CopyOneFile(sToUnc, sFromUnc, fOverwrite);
                    }
                    //service not accessiobale during call, fall back, do it local
                    catch (Exception ex)
                    {
                        lErrorCode = doCopyFileWithoutService(sTo, sFrom, fOverwrite);
                        //to indicate the communication error
                        fCommError = true;
                        if (cClient.State == CommunicationState.Faulted)
                        {
                            cClient.Abort();
                        }
                        sErrorText = "doCopyFile: " + ex.Message;
                    }
                }
                else //files not on same computer or (say file copy on same box)
                //just doing all without service
                {
                    lErrorCode = doCopyFileWithoutService(sTo, sFrom, fOverwrite);
                }
            }
            catch (Exception ex)
            {
                lErrorCode = 98;
                sErrorText = "doCopyFile: " + ex.Message;
            }
            return lErrorCode;

        }

        /// <summary>
        /// internal use: called from doCopyFile
        /// only the call for no service , called as fallback if remote service was down
        /// </summary>
        /// <param name="sTo"></param>
        /// <param name="sFrom"></param>
        /// <param name="fOverwrite"></param>
        /// <returns></returns>
        public long doCopyFileWithoutService(string sTo, string sFrom, bool fOverwrite)
        {
            long lErrorCode = 0;

            try
            {
                FileInfo source = new FileInfo(sFrom);
                FileInfo target = new FileInfo(sTo);
                //if directory does not exist, create it
                if (!Directory.Exists(target.DirectoryName))
                {
                    Directory.CreateDirectory(target.DirectoryName);
                }
                source.CopyTo(sTo, fOverwrite);
            }
            catch (Exception ex)
            {
                lErrorCode = 1;
                sErrorText = "doCopyFile: " + ex.Message;
            }
            return lErrorCode;
        }

        /// <summary>
        /// resets the stopwatch internal variable (internal use)
        /// </summary>
        public void Start()
        {
            s.Reset();
            s.Start();
        }
        /// <summary>
        /// stops the stopwatch and generates a debug output with the time since Start was called
        /// </summary>
        public void Stop()
        {
            s.Stop();
            FileServiceConnectorHelper.CustomErrorRoutine(s.Elapsed.ToString());
        }
        #endregion
    }
}
