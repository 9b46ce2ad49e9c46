/*
 * Starts, finds and drives Quadato server processes from a COM-visible client, talking to them
 * over a WCF net.tcp duplex channel. Connect builds the channel factory and proxy, and it must
 * succeed before the command methods do more than report that there is no connection. Each command
 * either waits for the server's result or calls an asynchronous variant, depending on
 * SynchronousMode. A failed command drops the local channel references without contacting the
 * server, so the caller has to Connect again. StartQuadatoInternal picks or parses a port and
 * launches the executable, then polls the new process with a separate client and reads its details
 * from the per-port registry entry that the server listing helpers also read and prune.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.InteropServices;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Quadato.DorvaLix.Remoting;
using Quadato.DorvaLix.Remote.Properties;
using System.IO;
using Microsoft.Win32;

namespace Quadato.DorvaLix.RemoteClient
{
    /// <summary>
    /// COM-exposed contract of the client. The fixed Guid gives COM callers a stable interface
    /// identity, and the EditorBrowsable attribute hides the interface from IntelliSense.
    /// </summary>
    [ComVisible(true)]
    [Guid("155A4EA7-AB45-4c69-9B72-F6CB94BC6323")]
    [EditorBrowsable(EditorBrowsableState.Never)]

    public interface IQuadatoRemoteClient
    {
        /// <summary>
        /// In the implementation this returns at once when already connected to the same host and
        /// port (compared case-insensitively), and it rethrows any channel or server error.
        /// </summary>
        void Connect(string strCompterName, string strPort);

        /// <summary>
        /// Retries the two-argument Connect every 300 ms until it succeeds or the interval has
        /// passed, then rethrows the last error.
        /// </summary>
        void Connect(string strCompterName, string strPort, TimeSpan interval);

        void Disconnect();

        /// <summary>
        /// Runs an action by its full command text. The result is true only if the call was made
        /// while connected and did not throw.
        /// </summary>
        bool ExecuteAction(string strFullAction);

        /// <summary>
        /// Same as the single-argument form, but failures are also reported through context.Succeed
        /// and context.Message.
        /// </summary>
        bool ExecuteAction(string strAction, ref CallingContext context);

        /// <summary>
        /// When not connected, the returned response carries Succeed false and the not-connected
        /// message instead of throwing.
        /// </summary>
        QuadatoResponse SelectQuadatoObjects(string strFullProjectName,
                                         StringCollection objectIds,
                                         bool bDeselectAll);

        /// <summary>
        /// Locks every object of the named project through the server's combined lock/unlock call,
        /// passing true.
        /// </summary>
        QuadatoResponse LockAllQuadatoObjects(string strFullProjectName);

        /// <summary>
        /// Unlocks every object of the named project through the same combined call, passing false.
        /// </summary>
        QuadatoResponse UnlockAllQuadatoObjects(string strFullProjectName);

        /// <summary>
        /// Returns false instead of throwing when the proxy is missing or the call fails.
        /// </summary>
        bool Ping();

        /// <summary>
        /// Always hands back a list, which is empty when nothing is registered or reading fails.
        /// Registry entries whose port is no longer in use are deleted as a side effect.
        /// </summary>
        void GetActiveQuadatoServersOnLocalMachine(out List<QuadatoServerData> lServers);

        /// <summary>
        /// Lists executables found under the local-machine installation keys, both 32- and 64-bit
        /// registry views.
        /// </summary>
        void GetInstalledQuadatoVersionsOnLocalMachine(out List<QuadatoServerData> lQuadatoVersions);

        /// <summary>
        /// Launches the executable and returns its server details, or throws CommunicationException
        /// when the new process cannot be reached.
        /// </summary>
        QuadatoServerData StartQuadato(string strQuadatoFullPath);

        QuadatoServerData StartQuadato(string strQuadatoFullPath, string arguments);

        /// <summary>
        /// Sends the "quit" action synchronously. It returns false when not connected or when the
        /// call fails.
        /// </summary>
        bool StopQuadato();

        /// <summary>
        /// License, User and Password are read only when building the command line of a process
        /// started through StartQuadato; Connect does not send them.
        /// </summary>
        string License
        {
            get;
            set;
        }

        string User
        {
            get;
            set;
        }

        string Password
        {
            get;
            set;
        }

        /// <summary>
        /// When false (the default), commands return as soon as the asynchronous call is issued,
        /// without the server's outcome.
        /// </summary>
        bool SynchronousMode
        {
            get;
            set;
        }

    }

    /// <summary>
    /// Signature of the public ResponseArrivedFromQuadatoServer field, which takes the
    /// QuadatoResponse as its only argument.
    /// </summary>
    public delegate void OnResponseArrivedHandler(QuadatoResponse response);

    /// <summary>
    /// COM-visible implementation of the client. One instance holds at most one channel at a time;
    /// the fields below describe that channel and the launch options.
    /// </summary>
    [ComVisible(true)]
    [Guid("25B37226-6821-4493-B585-F805EFBC3146")]
    public class QuadatoRemoteClient : IQuadatoRemoteClient, IDisposable
    {
        //######################################################
        #region Member-Variables
        //######################################################

        private EplClientCallBack m_pEplClientCallBack = null;

        /// <summary>
        /// Guards Dispose so that a second call, or the finalizer after Dispose, does nothing.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Recreated on every real Connect. DisconnectInternal(true) closes it and
        /// DisconnectInternal(false) only drops the reference.
        /// </summary>
        DuplexChannelFactory<IQuadatoRemoting> m_channelFactory = null;

        EndpointAddress m_endPoint = null;

        /// <summary>
        /// Set only after the server's own Connect call has returned. Every command method checks
        /// it before using m_RemoteServer.
        /// </summary>
        bool m_bConnected = false;

        /// <summary>
        /// Proxy created from m_channelFactory. It is null whenever no channel is open.
        /// </summary>
        IQuadatoRemoting m_RemoteServer = null;

        /// <summary>
        /// Last requested host and port. Connect compares them with new arguments to skip a
        /// reconnect to the same target.
        /// </summary>
        private string m_strCompterName = null;

        private string m_strPort = null;

        /// <summary>
        /// Message put into responses and calling contexts when a command is attempted without a
        /// connection.
        /// </summary>
        private string m_strNoConnectionError = Resources.ClientNotConnected;

        private string m_strLicense = null;

        private string m_strUser = null;

        private string m_strPassword = null;

        /// <summary>
        /// Backing field of SynchronousMode, so new clients start in asynchronous mode.
        /// </summary>
        private bool m_bSynchronousMode = false;

        /// <summary>
        /// Public delegate field that callers may assign. Nothing in this class reads it.
        /// </summary>
        public OnResponseArrivedHandler ResponseArrivedFromQuadatoServer;

        #endregion Member-Variables

        //######################################################
        #region Constructors and Destructor
        //######################################################
        public QuadatoRemoteClient()
        {
            // One callback object is created per client and reused as the InstanceContext of every
            // channel factory Connect builds. Disconnect here only resets the connection fields,
            // since nothing is open yet.
            m_pEplClientCallBack = new EplClientCallBack(this);
            this.Disconnect();
        }

        //--------------------------------------------------------------
        ~QuadatoRemoteClient()
        {
            // The finalizer passes false, so it only marks the object disposed and does not call
            // into the channel objects.
            this.Dispose(false);
        }

        #endregion Constructors and Destructor

        //######################################################
        #region IDisposable Implementation
        //######################################################

        //--------------------------------------------------------------
        /// <summary>
        /// performs application-defined tasks.
        /// </summary>
        //--------------------------------------------------------------
        public void Dispose()
        {

            Dispose(true);

            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);

        }

        //--------------------------------------------------------------
        /// <summary>
        /// override core Dispose method
        /// </summary>
        /// <param name="disposing"></param>
        //--------------------------------------------------------------
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!disposed)
            {

                // Only the explicit Dispose path reaches Disconnect, which tells the server to
                // disconnect and closes the channel factory.
                if (disposing == true)
                {
                    // If disposing equals true, dispose all managed
                    // and unmanaged resources..
                    // NOTE! Managed objects should only
                    // be disposed of using Dispose..
                    //---------------------------------------------
                    this.Disconnect();
                }

                //---------------------------------------------
                // Call the appropriate methods to clean up
                // unmanaged resources here.
                // If disposing is false,
                // only the following code is executed.
                //---------------------------------------------

                // Note disposing has been done.
                disposed = true;

            }
        }
        #endregion

        //######################################################
        #region Quadato Client Interface
        //######################################################

        //------------------------------------------------------
        private static bool Contains(string str, string value, StringComparison comparisonType)
        {
            // True for a match at any position, including 0. The IndexOf(...) > 0 tests used
            // elsewhere in this class reject a match at position 0.
            return str.IndexOf(value, comparisonType) >= 0;
        }

        //--------------------------------------------------------------
        private QuadatoServerData StartQuadatoInternal(string strQuadatoFullPath,
                                                   string arguments = "")
        {
            // Stays an empty instance, apart from ErrorMsg, unless the registry entry for the
            // started port is found after a successful connection test.
            QuadatoServerData serverData = new QuadatoServerData();

            // Both inputs are trimmed at once, so neither may be null.
            strQuadatoFullPath = strQuadatoFullPath.Trim();
            arguments = arguments.Trim();

            int nPort = 0;
            string strArgument = "";
            // Splits off text after the first space that follows ".exe", so spaces earlier in the
            // path are kept. For example, "C:\Prog Files\Quadato.exe /Variant:X" gives the path
            // "C:\Prog Files\Quadato.exe" and the argument "/Variant:X".
            int nPos = strQuadatoFullPath.IndexOf(" ", strQuadatoFullPath.IndexOf(".exe", StringComparison.OrdinalIgnoreCase));
            if (nPos > 0)
            {
                strArgument = strQuadatoFullPath.Substring(nPos);
                strQuadatoFullPath = strQuadatoFullPath.Remove(nPos);
            }
            strArgument = strArgument.Trim();
            strQuadatoFullPath = strQuadatoFullPath.Trim();
            if (!string.IsNullOrEmpty(strArgument))
            {
                // Arguments embedded in the path go in front of the explicit ones. For example,
                // "/Variant:X" plus "/Foo" becomes "/Variant:X /Foo", which also sends the call
                // into the non-empty-arguments branch below.
                arguments = strArgument + " " + arguments;
            }
            arguments = arguments.Trim();
            bool bStarted = false;
            string strQuadatoServerName = "QuadatoRemoteServer";
            System.Diagnostics.Process proc = null;


            // Credentials and license come first on the command line, each with a leading space,
            // ahead of any server arguments.
            string strParameter = "";
            if (!string.IsNullOrEmpty(m_strUser))
            {
                strParameter += " /user:";
                strParameter += m_strUser;
            }
            // Tested against null rather than empty, so an empty password still adds " /password:"
            // with nothing after it.
            if (m_strPassword != null)
            {
                strParameter += " /password:";
                strParameter += m_strPassword;
            }
            if (!string.IsNullOrEmpty(m_strLicense))
            {
                strParameter += " /license:";
                strParameter += m_strLicense;
            }

            // With no arguments at all, the client chooses the port itself and names the server
            // QuadatoRemoteServer.
            if (string.IsNullOrEmpty(arguments))
            {
                //look for a port that is not used on the local machine
                if (GetFreePort(ref nPort))
                {
                    // With User "u" and port 57315, the result is " /user:u QuadatoServer
                    // /EPLANSERVERPORT:57315 /EPLANSERVERNAME:QuadatoRemoteServer".
                    strParameter += " QuadatoServer";
                    strParameter += " /EPLANSERVERPORT:";
                    strParameter += nPort.ToString();
                    strParameter += " /EPLANSERVERNAME:";
                    strParameter += strQuadatoServerName;
                    proc = System.Diagnostics.Process.Start(strQuadatoFullPath, strParameter);

                    if (proc != null)
                    {
                        // A fixed 3-second pause follows every successful launch. For executables
                        // whose path contains Quadato.exe or Eplanu.exe after position 0, it then
                        // waits up to two minutes for the message loop to become idle.
                        System.Threading.Thread.Sleep(3000);
                        bStarted = true;
                        //wait for test of quadato startup
                        if ((strQuadatoFullPath.IndexOf("Quadato.exe", StringComparison.OrdinalIgnoreCase) > 0) ||
                            (strQuadatoFullPath.IndexOf("Eplanu.exe", StringComparison.OrdinalIgnoreCase) > 0))
                        {
                            try
                            {
                                // WaitForInputIdle throws for a process without a graphical
                                // interface or one that has already exited. The error is ignored
                                // so that the connection test below decides the outcome.
                                proc.WaitForInputIdle(120000);
                            }
                            catch (System.Exception /*ex*/)
                            {
                            }
                        }
                    }
                }
                else
                {
                    // No free port in the scanned range. Nothing is started and this message
                    // becomes the text of the exception thrown at the end.
                    serverData.ErrorMsg = Resources.NoPortAvailable;
                }
            }
            else
            {
                // The caller's arguments already name a port and either the QuadatoServer or the
                // StartQuadatoServerAndExecuteAction command, so the port is taken from them
                // rather than chosen here.
                string strPortParameter = "/EPLANSERVERPORT:";
                if (((Contains(arguments, strPortParameter, StringComparison.OrdinalIgnoreCase)) &&
                     (Contains(arguments, "QuadatoServer", StringComparison.OrdinalIgnoreCase))) ||
                    ((Contains(arguments, strPortParameter, StringComparison.OrdinalIgnoreCase)) &&
                     (Contains(arguments, "StartQuadatoServerAndExecuteAction", StringComparison.OrdinalIgnoreCase))))
                {
                    string strNameParameter = "/EPLANSERVERNAME:";
                    if (Contains(arguments, strNameParameter, StringComparison.OrdinalIgnoreCase))
                    {
                        // The +1 here and the +1 on the end index cancel out. For
                        // "/EPLANSERVERNAME:Srv x", the parameter is 17 characters long, so
                        // nPosStart is 18, the space is at 20, nPosEnd is 21, and Substring(17, 3)
                        // yields "Srv". When the parameter ends the string with nothing after it,
                        // nPosStart exceeds the length and the name is left unchanged.
                        int nPosStart = arguments.IndexOf(strNameParameter, StringComparison.OrdinalIgnoreCase) + strNameParameter.Length + 1;
                        if (nPosStart <= arguments.Length)
                        {
                            int nPosEnd = arguments.IndexOf(' ', nPosStart);
                            if (-1 == nPosEnd)
                            {
                                nPosEnd = arguments.Length;
                            }
                            nPosEnd += 1;
                            strQuadatoServerName = arguments.Substring(nPosStart - 1, (nPosEnd - nPosStart));
                        }
                    }

                    // Same offset scheme as the name. For "/EPLANSERVERPORT:57400" there is no
                    // space, so nPosE becomes 23 and Substring(17, 5) yields "57400". Text that is
                    // not a number makes Convert.ToInt32 throw out of the method.
                    int nPosS = arguments.IndexOf(strPortParameter, StringComparison.OrdinalIgnoreCase) + strPortParameter.Length + 1;
                    if (nPosS <= arguments.Length)
                    {
                        int nPosE = arguments.IndexOf(' ', nPosS);
                        if (-1 == nPosE)
                        {
                            nPosE = arguments.Length;
                        }
                        nPosE += 1;
                        nPort = Convert.ToInt32(arguments.Substring(nPosS - 1, (nPosE - nPosS)));
                        // The caller's port is used as given only if no local TCP listener or
                        // connection holds it. Otherwise a formatted PortNotFree message is
                        // recorded and nothing is launched.
                        if (IsPortFree(nPort))
                        {
                            strParameter += " ";
                            strParameter += arguments;
                            proc = System.Diagnostics.Process.Start(strQuadatoFullPath, strParameter);
                            if (proc != null)
                            {
                                System.Threading.Thread.Sleep(3000);
                                bStarted = true;
                                //wait for test of quadato startup
                                if ((strQuadatoFullPath.IndexOf("Quadato.exe", StringComparison.OrdinalIgnoreCase) > 0) ||
                                    (strQuadatoFullPath.IndexOf("Eplanu.exe", StringComparison.OrdinalIgnoreCase) > 0))
                                {
                                    try
                                    {
                                        proc.WaitForInputIdle(120000);
                                    }
                                    catch (System.Exception)
                                    {
                                    }
                                }
                            }
                        }
                        else
                        {
                            string strError = Resources.PortNotFree;
                            strError = string.Format(strError, nPort);
                            serverData.ErrorMsg = strError;
                        }
                    }
                }
                else
                {
                    //check for free port
                    System.Threading.Mutex mtx = new System.Threading.Mutex(false, "BB39629A-6258-4976-B823-F89432E5C145");
                    // Holds the machine-wide named mutex for up to 30 seconds while searching for
                    // a port and starting the process. Any other code that waits on the same name
                    // is held off until the launch has happened.
                    if (mtx.WaitOne(30000))
                    {
                        try
                        {
                            //look for a port that is not used on the local machine
                            if (GetFreePort(ref nPort))
                            {
                                // Appends the server command and the chosen port to the caller's
                                // arguments. No /EPLANSERVERNAME is added in this branch.
                                arguments += " QuadatoServer /EPLANSERVERPORT:";
                                arguments += nPort.ToString();
                                strParameter += " ";
                                strParameter += arguments;

                                proc = System.Diagnostics.Process.Start(strQuadatoFullPath, strParameter);

                                if (proc != null)
                                {
                                    System.Threading.Thread.Sleep(3000);
                                    bStarted = true;
                                    //wait for test of quadato startup
                                    if ((strQuadatoFullPath.IndexOf("Quadato.exe", StringComparison.OrdinalIgnoreCase) > 0) ||
                                        (strQuadatoFullPath.IndexOf("Eplanu.exe", StringComparison.OrdinalIgnoreCase) > 0))
                                    {
                                        try
                                        {
                                            proc.WaitForInputIdle(120000);
                                        }
                                        catch (System.Exception)
                                        {
                                        }
                                    }
                                }
                            }
                            else
                            {
                                serverData.ErrorMsg = Resources.NoPortAvailable;
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // A launch failure, such as a missing executable, is recorded here and
                            // reported by the exception thrown at the end, with bStarted still
                            // false.
                            serverData.ErrorMsg = ex.Message;
                        }
                        finally
                        {
                            // Released only inside the branch where WaitOne returned true, so the
                            // mutex is released only after it was actually acquired.
                            mtx.ReleaseMutex();
                        }
                    }
                    else
                    {
                        // The mutex was not obtained within 30 seconds, so no port was chosen and
                        // no process was started.
                        serverData.ErrorMsg = "QUADATO Mutex could not be locked!";
                    }
                }
            }

            //test connection
            bool bConnected = false;
            // Connection testing only happens when a process object was returned. Otherwise
            // bConnected stays false and the method throws below.
            if (bStarted == true)
            {
                //test connect
                int nCounter = 0;
                string strConnMsg = "";
                // A separate client keeps the probe from changing this instance's own connection
                // state.
                QuadatoRemoteClient clientTest = new QuadatoRemoteClient();
                // At most 50 attempts with a 300 ms pause after each failure, which is about 15
                // seconds of sleeping on top of each attempt's own connect time.
                while ((!bConnected) && (nCounter < 50))
                {
                    try
                    {
                        strConnMsg = "";
                        // Connect throws while the new process is not yet listening. That
                        // exception is what keeps bConnected false and is remembered as the last
                        // error.
                        clientTest.Connect("localhost", nPort.ToString());
                        clientTest.Ping();
                        bConnected = true;
                        clientTest.Disconnect();
                    }
                    catch (System.Exception ex)
                    {
                        strConnMsg = ex.Message;
                    }
                    if (!bConnected)
                    {
                        System.Threading.Thread.Sleep(300);
                    }
                    nCounter++;
                }
                // After all attempts fail, the last connection error replaces any earlier message.
                if (!bConnected)
                {
                    serverData.ErrorMsg = strConnMsg;
                }
                else
                {
                    // Reads the current-user hive, despite the variable name. The started server
                    // is expected to have a subkey named after its port under this path.
                    RegistryKey localMachine = Registry.CurrentUser;
                    if (localMachine != null)
                    {
                        string strRegistryPath = "SOFTWARE\\QUADATO\\RemoteServer";
                        RegistryKey rKey = localMachine.OpenSubKey(strRegistryPath);
                        if (rKey != null)
                        {
                            string[] kNames = rKey.GetSubKeyNames();
                            for (int nKeys = 0; nKeys < kNames.Length; nKeys++)
                            {
                                // Subkey names are compared with the port text ignoring case. For
                                // port 57315, only the subkey "57315" matches.
                                if (string.Compare(nPort.ToString(), kNames[nKeys], true) == 0)
                                {
                                    RegistryKey rKey2 = localMachine.OpenSubKey(strRegistryPath + "\\" + kNames[nKeys]);
                                    if (rKey2 != null)
                                    {
                                        string strQuadatoPath = (string)rKey2.GetValue("QuadatoFullPath");
                                        if (strQuadatoPath != null)
                                        {
                                            strQuadatoPath = strQuadatoPath.Trim();
                                        }
                                        try
                                        {
                                            // The launched process id goes to the constructor.
                                            // QuadatoProcessID is also set from the ProcessID
                                            // value when that value exists. A ProcessID that is
                                            // not a 32-bit integer makes the cast throw.
                                            serverData = new QuadatoServerData(proc.Id);
                                            serverData.QuadatoPath = strQuadatoPath;
                                            serverData.ServerPort = Convert.ToInt32(kNames[nKeys]);
                                            serverData.ServerName = (string)rKey2.GetValue("ServerName");
                                            serverData.QuadatoVersion = (string)rKey2.GetValue("QuadatoProductVersion");
                                            serverData.QuadatoVariant = (string)rKey2.GetValue("QuadatoProductVariant");

                                            object objProcId = rKey2.GetValue("ProcessID");
                                            if (objProcId != null)
                                            {
                                                serverData.QuadatoProcessID = (int)objProcId;
                                            }
                                            bool bIs64bit = false;
                                            object objType = rKey2.GetValue("ProcessType");
                                            if (objType != null)
                                            {
                                                string strType = (string)objType;
                                                if ((strType != null) && (strType.Contains("64")))
                                                {
                                                    bIs64bit = true;
                                                }
                                            }
                                            serverData.Is64Bit = bIs64bit;
                                        }
                                        catch (System.Exception ex)
                                        {
                                            serverData.ErrorMsg = ex.Message;
                                            // If reading the matching entry fails, its error is
                                            // kept and the scan moves on. The first entry read
                                            // without error ends the scan.
                                            continue;
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // A process that was started but never answered is asked to close its main window.
            // Close then only frees this client's handle and does not end the process.
            if ((proc != null) && (!bConnected))
            {
                try
                {
                    proc.CloseMainWindow();
                }
                catch (System.Exception /*ex*/)
                {
                }
                bConnected = false;
                proc.Close();
            }
            //throw exception
            if (!bConnected)
            {
                // The error recorded by whichever step failed is used. If none was recorded, the
                // NoConnection resource text is formatted with the port, which is 0 when no port
                // was chosen.
                string strConnMsg = serverData.ErrorMsg;
                if (string.IsNullOrEmpty(strConnMsg))
                {
                    strConnMsg = Resources.NoConnection;
                    strConnMsg = string.Format(strConnMsg, nPort);
                }
                throw (new CommunicationException(strConnMsg));
            }

            // Reached only when the connection test succeeded. Without a matching registry subkey,
            // this is still the empty initial instance.
            return serverData;
        }


        #region Connection

        //--------------------------------------------------------------
        /// <summary>
        /// connect with a running Quadato - server
        /// </summary>
        /// <param name="strCompterName">server name</param>
        /// <param name="strPort">port of the Quadato-server</param>
        //--------------------------------------------------------------
        public void Connect(string strCompterName, string strPort)
        {
            try
            {
                // The early return applies only while m_bConnected is true. After a failed command
                // has cleared it, the same host and port are connected again from scratch.
                if ((m_bConnected) &&
                    (string.Compare(strCompterName, m_strCompterName, true) == 0) &&
                    (string.Compare(strPort, m_strPort, true) == 0))
                {
                    return;
                }
                // The target is stored before Disconnect, which does not touch these fields. A
                // null or empty host is stored as "localhost", so a later Connect with null does
                // not match it and reconnects.
                m_strCompterName = strCompterName;
                m_strPort = strPort;

                //close any old connection
                this.Disconnect();

                if (string.IsNullOrEmpty(m_strCompterName))
                {
                    m_strCompterName = "localhost";
                }

                string strEndpoint = string.Format("net.tcp://{0}:{1}/{2}", m_strCompterName, m_strPort, "IQuadatoRemoting");
                m_endPoint = new EndpointAddress(strEndpoint);

                NetTcpBinding binding = null;
                try
                {
                    // Uses the named binding from the application configuration when it can be
                    // built. If construction throws, a default binding with a 24-hour send timeout
                    // is used instead.
                    binding = new NetTcpBinding("QuadatoRemotingClientBindingConfig");
                }
                catch (Exception /*ex*/)
                {
                    binding = new NetTcpBinding();
                    binding.SendTimeout = new TimeSpan(24, 0, 0);
                }
                // Transport security is switched off whichever binding was chosen, so both ends
                // must use the same setting.
                binding.Security.Mode = SecurityMode.None;

                //create Channelfactory
                InstanceContext instanceCtx = new InstanceContext(m_pEplClientCallBack);
                // A duplex factory wraps the shared callback object, so the server can call back
                // into this client over the same channel.
                m_channelFactory = new DuplexChannelFactory<IQuadatoRemoting>(instanceCtx, binding, m_endPoint);
                //call the function(all of the IQuadatoRemoting) on serverobject
                m_RemoteServer = m_channelFactory.CreateChannel();

                if (m_RemoteServer != null)
                {
                    // The server-side Connect must return before the client counts as connected.
                    // If it throws, the catch below clears the flag and proxy and rethrows.
                    m_RemoteServer.Connect();
                    m_bConnected = true;
                }
            }

            catch (Exception)
            {
                // Only the flag and proxy are reset, and the original exception reaches the caller
                // unchanged.
                this.m_bConnected = false;
                this.m_RemoteServer = null;
                throw;
            }
        }

        //------------------------------------------------------
        /// <summary>
        /// permanently try to connect to quadato-server
        /// even if the quadato-server is still starting
        /// </summary>
        /// <param name="strCompterName">server name</param>
        /// <param name="strPort">port of the quadato-server</param>
        /// <param name="interval">time to try to connect</param>
        //------------------------------------------------------
        public void Connect(string strCompterName, string strPort, TimeSpan interval)
        {
            // Disconnecting first clears m_bConnected, so the loop makes at least one real attempt
            // and the inner Connect cannot return early.
            this.Disconnect();

            // The deadline is fixed before the first attempt. With a 10-second interval, failures
            // are retried every 300 ms until an attempt fails after that deadline.
            DateTime runInterval = DateTime.Now + interval;
            while (!m_bConnected)
            {
                try
                {
                    this.Connect(strCompterName, strPort);
                }
                catch (Exception)
                {
                    // Only a failure after the deadline ends the loop, by rethrowing that
                    // attempt's exception.
                    if (DateTime.Now > runInterval) throw;
                    System.Threading.Thread.Sleep(300);
                }
            }
        }

        //--------------------------------------------------------------
        /// <summary>
        /// close the connection server and release client
        /// </summary>
        //--------------------------------------------------------------
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void DisconnectInternal(bool bDisconnectFromServer)
        {
            // With true, the server is told to disconnect and the factory is closed, and errors
            // from either are ignored. With false, as used after a failed call, only the local
            // references are dropped.
            if (bDisconnectFromServer && (m_RemoteServer != null) && (m_bConnected))
            {
                try
                {
                    m_RemoteServer.Disconnect();
                }
                catch (Exception /*exD*/)
                {
                }
            }
            // A factory that is already closed is skipped. Any other state, including faulted,
            // goes through Close inside the try.
            if ((bDisconnectFromServer) && (m_channelFactory != null) && (m_channelFactory.State != CommunicationState.Closed))
            {
                try
                {
                    m_channelFactory.Close();
                }
                catch (Exception /*exD*/)
                {
                }
            }
            // Whatever the argument, the client ends up disconnected with no factory or proxy, so
            // every command reports no connection until Connect runs again.
            m_channelFactory = null;
            m_RemoteServer = null;
            m_bConnected = false;
        }

        //------------------------------------------------------
        /// <summary>
        /// Clientmethod for disconnection of Server
        /// </summary>
        //------------------------------------------------------
        public void Disconnect()
        {
            // Public form used by the constructor, Dispose and Connect. It always notifies the
            // server when a proxy is still connected.
            this.DisconnectInternal(true);
        }

        #endregion Connection

        #region Quadato Commands

        //------------------------------------------------------
        /// <summary>
        /// execute an Quadato action
        /// </summary>
        /// <param name="strFullAction">full action path</param>
        /// <returns>action was performed</returns>
        //------------------------------------------------------
        public bool ExecuteAction(string strFullAction)
        {
            bool bOk = false;
            try
            {
                // Without a connection the method returns false and leaves the connection
                // untouched.
                if (m_bConnected)
                {
                    CallingContext context = new CallingContext();
                    // In synchronous mode the server's own result is returned. In asynchronous
                    // mode, true only means the call was issued.
                    if (SynchronousMode)
                    {
                        bOk = m_RemoteServer.ExecuteAction(strFullAction, ref context);
                    }
                    else
                    {
                        m_RemoteServer.ExecuteActionAsynch(strFullAction, context);
                        bOk = true;
                    }
                }
                else bOk = false;
            }
            catch (Exception /*exE*/)
            {
                // Any error drops the local channel references without notifying the server, and
                // bOk stays false.
                this.DisconnectInternal(false);
            }
            return bOk;
        }

        public bool ExecuteAction(string strAction, ref CallingContext context)
        {
            bool bOk = false;
            try
            {
                if (m_bConnected)
                {
                    // The caller's context goes to the server by reference in synchronous mode, so
                    // the server's Succeed and Message come back in it.
                    if (SynchronousMode)
                    {
                        bOk = m_RemoteServer.ExecuteAction(strAction, ref context);
                    }
                    else
                    {
                        m_RemoteServer.ExecuteActionAsynch(strAction, context);
                        context.Succeed = true;
                        bOk = true;
                    }
                }
                else
                {
                    // No server call is made. The context reports failure with the resource
                    // message for a missing connection.
                    context.Succeed = false;
                    context.Message = m_strNoConnectionError;
                    bOk = false;
                }
            }
            catch (Exception ex)
            {
                bOk = false;
                // The exception text is appended to any existing message with a space between
                // them, so "A" and "B" become "A B".
                if (!string.IsNullOrEmpty(context.Message))
                {
                    context.Message += " ";
                }
                context.Message += ex.Message;

                this.DisconnectInternal(false);
            }
            return bOk;
        }

        //------------------------------------------------------
        /// <summary>
        /// select objects in Quadato
        /// </summary>
        /// <param name="strFullProjectName">Quadato project</param>
        /// <param name="objectIds">array of object ids</param>
        /// <param name="bDeselectAll">deselect all</param>
        /// <returns>array of ok navigated objects ids</returns>
        //------------------------------------------------------
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public QuadatoResponse SelectQuadatoObjects(string strFullProjectName,
                                                StringCollection objectIds,
                                                bool bDeselectAll)
        {
            QuadatoResponse retVal = new QuadatoResponse();

            try
            {
                // The three project commands share one pattern: the server's response in
                // synchronous mode, a locally built success response in asynchronous mode, and the
                // not-connected message without a connection.
                if (m_bConnected)
                {
                    if (SynchronousMode)
                    {
                        retVal = m_RemoteServer.SelectObjects(strFullProjectName, objectIds, bDeselectAll);
                    }
                    else
                    {
                        m_RemoteServer.SelectObjectsAsynch(strFullProjectName, objectIds, bDeselectAll);
                        retVal.Succeed = true;
                    }
                }
                else
                {
                    retVal.Succeed = false;
                    retVal.Message = m_strNoConnectionError;
                }
            }
            catch (Exception /*exE*/)
            {
                // On failure the freshly constructed response is returned as it stands, and the
                // channel references are dropped.
                this.DisconnectInternal(false);
            }
            return retVal;
        }

        //------------------------------------------------------
        /// <summary>
        /// lock all Quadato objects 
        /// </summary>
        /// <param name="strFullProjectName">Quadato project</param>
        /// <returns>error message</returns>
        //------------------------------------------------------
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public QuadatoResponse LockAllQuadatoObjects(string strFullProjectName)
        {
            QuadatoResponse retVal = new QuadatoResponse();

            try
            {
                if (m_bConnected)
                {
                    if (SynchronousMode)
                    {
                        // Lock and unlock share one server operation, told apart only by the
                        // boolean flag passed with the project name.
                        retVal = m_RemoteServer.LockUnlockAllObjects(strFullProjectName, true);
                    }
                    else
                    {
                        m_RemoteServer.LockUnlockAllObjectsAsynch(strFullProjectName, true);
                        retVal.Succeed = true;
                    }
                }
                else
                {
                    retVal.Succeed = false;
                    retVal.Message = m_strNoConnectionError;
                }
            }
            catch (Exception /*exE*/)
            {
                this.DisconnectInternal(false);
            }
            return retVal;
        }

        //--------------------------------------------------------------
        /// <summary>
        /// unlock all Quadato objects
        /// </summary>
        /// <param name="strFullProjectName">Quadato project</param>
        /// <returns>error message</returns>
        //--------------------------------------------------------------
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public QuadatoResponse UnlockAllQuadatoObjects(string strFullProjectName)
        {
            QuadatoResponse retVal = new QuadatoResponse();

            try
            {
                if (m_bConnected)
                {
                    if (SynchronousMode)
                    {
                        retVal = m_RemoteServer.LockUnlockAllObjects(strFullProjectName, false);
                    }
                    else
                    {
                        m_RemoteServer.LockUnlockAllObjectsAsynch(strFullProjectName, false);
                        retVal.Succeed = true;
                    }
                }
                else
                {
                    retVal.Succeed = false;
                    retVal.Message = m_strNoConnectionError;
                }
            }
            catch (Exception /*exE*/)
            {
                this.DisconnectInternal(false);
            }
            return retVal;
        }

        //--------------------------------------------------------------
        /// <summary>
        /// ping the remote server
        /// </summary>
        //--------------------------------------------------------------
        public bool Ping()
        {
            bool bOk = false;
            try
            {
                // Tests the proxy reference rather than m_bConnected, so it works on a proxy whose
                // server Connect call has not completed.
                if (m_RemoteServer != null)
                {
                    m_RemoteServer.Ping();
                    bOk = true;
                }
            }
            catch (Exception)
            {
                this.DisconnectInternal(false);
            }
            return bOk;
        }

        //--------------------------------------------------------------
        /// <summary>
        /// check for Quadato Remote Servers on local machine
        /// </summary>
        //--------------------------------------------------------------
        public void GetActiveQuadatoServersOnLocalMachine(out List<QuadatoServerData> lServers)
        {
            // The list is created before the try, so the out parameter is assigned even when the
            // registry scan throws.
            lServers = new List<QuadatoServerData>();
            try
            {
                // Also deletes registry entries whose ports are no longer in use.
                checkRegistredQuadatoRemoteServers(ref lServers);
            }
            catch (Exception /*ex*/)
            {
            }
            return;
        }
        //--------------------------------------------------------------
        /// <summary>
        /// get installed Quadato versions on local machine
        /// </summary>
        //--------------------------------------------------------------
        public void GetInstalledQuadatoVersionsOnLocalMachine(out List<QuadatoServerData> lQuadatoVersions)
        {
            // Any error reading the installation keys leaves the list with whatever had been
            // collected before the error.
            lQuadatoVersions = new List<QuadatoServerData>();
            try
            {
                GetInstalledQuadatoVersionsInternal(ref lQuadatoVersions);
            }
            catch (Exception /*ex*/)
            {
            }
            return;
        }

        //---------------------------------------------------------
        public QuadatoServerData StartQuadato(string strQuadatoFullPath)
        {
            return StartQuadatoInternal(strQuadatoFullPath);
        }

        //---------------------------------------------------------
        public QuadatoServerData StartQuadato(string strQuadatoFullPath, string arguments)
        {
            return StartQuadatoInternal(strQuadatoFullPath, arguments);
        }

        //---------------------------------------------------------
        /// <summary>
        /// stop Quadato
        /// </summary>
        /// <returns></returns>
        public bool StopQuadato()
        {
            bool bOk = false;
            // Shuts the server down through the ordinary action channel. The client's own
            // connection state is not changed afterwards.
            if ((m_bConnected) && (m_RemoteServer != null))
            {
                try
                {
                    CallingContext context = new CallingContext();
                    // Always sent synchronously, regardless of SynchronousMode, so the server's
                    // result is returned.
                    bOk = m_RemoteServer.ExecuteAction("quit", ref context);
                }
                catch (Exception /*ex*/)
                {
                    bOk = false;
                }
            }
            return bOk;
        }

        #endregion Quadato Commands

        #region Properties

        /// <summary>
        /// Added as " /license:" plus the value when the text is not empty.
        /// </summary>
        public string License
        {
            set
            {
                m_strLicense = value;
            }
            get
            {
                return m_strLicense;
            }
        }

        /// <summary>
        /// Added as " /user:" plus the value when the text is not empty.
        /// </summary>
        public string User
        {
            set
            {
                m_strUser = value;
            }
            get
            {
                return m_strUser;
            }
        }

        public string Password
        {
            set
            {
                m_strPassword = value;
            }
            get
            {
                return m_strPassword;
            }
        }

        //---------------------------------------------------------
        /// <summary>
        /// synchronous mode
        /// </summary>
        //---------------------------------------------------------
        public bool SynchronousMode
        {
            get
            {
                return m_bSynchronousMode;
            }
            set
            {
                m_bSynchronousMode = value;
            }
        }

        //---------------------------------------------------------
        /// <summary>
        /// disable synchronizing calls to Quadato UI
        /// </summary>
        /// <param name="bDisableSynchronizing">true to disable, false to enable again</param>
        //---------------------------------------------------------
        public void DisableSynchronizingCalls(bool bDisableSynchronizing)
        {
            // Ignored when not connected. A failed call drops the local channel references like
            // the other commands do.
            if ((m_bConnected) && (m_RemoteServer != null))
            {
                try
                {
                    m_RemoteServer.DisableSynchronizingCalls(bDisableSynchronizing);
                }
                catch (Exception)
                {
                    this.DisconnectInternal(false);
                }
            }
        }

        #endregion Properties

        #endregion Quadato Client Interface

        #region PRIVATE METHODS

        #region Helper Funktions

        //---------------------------------------------------------
        private bool checkRegistredQuadatoRemoteServers(ref List<QuadatoServerData> lServers)
        {
            // Lists every registered server, then removes those whose port has nobody listening or
            // connected. The result is true only when at least one server remains.
            GetActiveQuadatoRemoteServersInternal(ref lServers);
            if (lServers.Count > 0)
            {
                List<QuadatoServerData> lToRemove = new List<QuadatoServerData>();
                foreach (QuadatoServerData sData in lServers)
                {
                    // A free port means the registered server is treated as gone. Its current-user
                    // subkey is deleted together with all of its values.
                    if (IsPortFree(sData.ServerPort))
                    {
                        try
                        {
                            // Registry key names ignore case, so this reaches the same subkey as
                            // the SOFTWARE\QUADATO\RemoteServer path used elsewhere.
                            string strPath = "Software\\Quadato\\RemoteServer\\" + sData.ServerPort.ToString();
                            Registry.CurrentUser.DeleteSubKeyTree(strPath);
                            lToRemove.Add(sData);
                        }
                        catch (Exception /*exDelKey*/)
                        {
                        }
                    }
                }
                // Entries are removed in a second pass because changing a List while a foreach
                // enumerates it throws. An entry whose key could not be deleted stays in the
                // result.
                foreach (QuadatoServerData sData in lToRemove)
                {
                    lServers.Remove(sData);
                }
            }
            return (lServers.Count > 0);
        }

        //--------------------------------------------------------------
        /// <summary>
        /// get active Quadato remote servers
        /// </summary>
        /// <param name="lServers"></param>
        //--------------------------------------------------------------
        private void GetActiveQuadatoRemoteServersInternal(ref List<QuadatoServerData> lServers)
        {
            // The caller's list is cleared first, so the result reflects only the current registry
            // content.
            lServers.Clear();
            try
            {
                // Reads the current-user hive, with one subkey per server port under
                // SOFTWARE\QUADATO\RemoteServer.
                RegistryKey localMachine = Registry.CurrentUser;
                if (localMachine != null)
                {
                    string strRegistryPath = "SOFTWARE\\QUADATO\\RemoteServer";
                    RegistryKey rKey = localMachine.OpenSubKey(strRegistryPath);
                    if (rKey != null)
                    {
                        string[] kNames = rKey.GetSubKeyNames();
                        for (int nKeys = 0; nKeys < kNames.Length; nKeys++)
                        {
                            RegistryKey rKey2 = localMachine.OpenSubKey(strRegistryPath + "\\" + kNames[nKeys]);
                            if (rKey2 != null)
                            {
                                QuadatoServerData serverData = new QuadatoServerData();
                                // The subkey name is the port. A name that is not a number throws
                                // and ends the whole scan, keeping the entries already added.
                                serverData.ServerPort = Convert.ToInt32(kNames[nKeys]);

                                object objValue = rKey2.GetValue("ServerName");
                                if (objValue != null)
                                {
                                    serverData.ServerName = (string)objValue;
                                }
                                objValue = rKey2.GetValue("QuadatoFullPath");
                                string strQuadatoPath = "";
                                if (objValue != null)
                                {
                                    strQuadatoPath = (string)objValue;
                                }
                                strQuadatoPath = strQuadatoPath.Trim();
                                serverData.QuadatoPath = strQuadatoPath;

                                objValue = rKey2.GetValue("QuadatoProductVersion");
                                if (objValue != null)
                                {
                                    serverData.QuadatoVersion = (string)objValue;
                                }
                                objValue = rKey2.GetValue("QuadatoProductVariant");
                                if (objValue != null)
                                {
                                    serverData.QuadatoVariant = (string)objValue;
                                }
                                objValue = rKey2.GetValue("ProcessID");
                                if (objValue != null)
                                {
                                    // The cast requires a 32-bit integer value. Any other registry
                                    // type throws and ends the scan like a bad port name.
                                    serverData.QuadatoProcessID = (int)objValue;
                                }
                                bool bIs64bit = false;
                                objValue = rKey2.GetValue("ProcessType");
                                if (objValue != null)
                                {
                                    string strType = (string)objValue;
                                    // Any ProcessType text containing "64" marks the server as
                                    // 64-bit. A missing value leaves Is64Bit false.
                                    if ((strType != null) && (strType.Contains("64")))
                                    {
                                        bIs64bit = true;
                                    }
                                }
                                serverData.Is64Bit = bIs64bit;

                                lServers.Add(serverData);
                            }
                        }
                    }
                }
            }
            catch (Exception /*ex*/)
            {
            }
        }

        //--------------------------------------------------------------
        /// <summary>
        /// check if port on local machine is free
        /// </summary>
        /// <param name="nPort">port number</param>
        /// <returns>is port free</returns>
        //--------------------------------------------------------------
        public static bool IsPortFree(int nPort)
        {
            // A port counts as busy when any TCP listener or any active TCP connection uses it as
            // its local port, on any address. UDP use is not checked.
            bool bFree = true;
            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            System.Net.IPEndPoint[] ipEndPointArray = ipGlobalProperties.GetActiveTcpListeners();
            foreach (System.Net.IPEndPoint ipEndPoint in ipEndPointArray)
            {
                if (ipEndPoint.Port == nPort)
                {
                    bFree = false;
                    break;
                }
            }
            if (bFree)
            {
                // Active connections are only queried when no listener matched.
                TcpConnectionInformation[] tcpConnInfoArray = ipGlobalProperties.GetActiveTcpConnections();
                foreach (TcpConnectionInformation tcpi in tcpConnInfoArray)
                {
                    if (tcpi.LocalEndPoint.Port == nPort)
                    {
                        bFree = false;
                        break;
                    }
                }
            }
            return (bFree);
        }

        //--------------------------------------------------------------
        /// <summary>
        /// find an unused port on local computer
        /// </summary>
        /// <param name="nPort">empty port number</param>
        /// <returns>port found</returns>
        //--------------------------------------------------------------
        public static bool GetFreePort(ref int nPort)
        {
            // The search range is 57315 through 65535, scanned upward, and the first free port is
            // returned. If 57315 is busy and 57316 is free, nPort becomes 57316.
            const int cPortMax = 65535;
            const int cPortMin = 57315;
            nPort = 0;
            // Each step re-reads the system's TCP tables, so a long run of busy ports makes the
            // search slower.
            for (int nIndex = cPortMin; nIndex <= cPortMax; nIndex++)
            {
                if (IsPortFree(nIndex))
                {
                    nPort = nIndex;
                    break;
                }
            }
            // Returns false with nPort 0 when every port in the range is busy.
            return ((nPort >= cPortMin) && (nPort <= cPortMax));
        }

        //--------------------------------------------------------------
        /// <summary>
        /// get installed Quadato versions
        /// </summary>
        //--------------------------------------------------------------
        private void GetInstalledQuadatoVersionsInternal2(RegistryKey rBaseKey, ref List<QuadatoServerData> lQuadatoVersions)
        {
            // Walks SOFTWARE\QUADATO\QUADATO W3 two levels deep under the given base key. For each
            // second-level subkey with a SystemStartUp key, it takes the Main value as the
            // executable command.
            if (rBaseKey != null)
            {
                string strRegistryPath = "SOFTWARE\\QUADATO\\QUADATO W3";
                RegistryKey quadatoKey = rBaseKey.OpenSubKey(@strRegistryPath);
                if (quadatoKey != null)
                {
                    string[] quadatoProductVersions = quadatoKey.GetSubKeyNames();
                    for (int nVersions = 0; nVersions < quadatoProductVersions.Length; nVersions++)
                    {
                        RegistryKey rVersion = rBaseKey.OpenSubKey(@strRegistryPath + "\\" + quadatoProductVersions[nVersions]);
                        if (rVersion != null)
                        {
                            string[] quadatoProductVariants = rVersion.GetSubKeyNames();
                            for (int nVariants = 0; nVariants < quadatoProductVariants.Length; nVariants++)
                            {
                                string strPath = @strRegistryPath + "\\" + quadatoProductVersions[nVersions];
                                string strPath2 = strPath + "\\" + quadatoProductVariants[nVariants] + @"\SystemStartUp";
                                RegistryKey startUp = rBaseKey.OpenSubKey(strPath2);
                                if (startUp != null)
                                {
                                    // Entries are skipped unless Main is non-empty and contains
                                    // ".exe" after position 0.
                                    string strExecutable = (string)startUp.GetValue("Main");
                                    if ((!string.IsNullOrEmpty(strExecutable)) &&
                                        (strExecutable.IndexOf(".exe", StringComparison.OrdinalIgnoreCase) > 0))
                                    {
                                        try
                                        {
                                            strExecutable = strExecutable.Trim();
                                            // strVariant takes the first-level subkey name and
                                            // strVersion the second-level name. These names become
                                            // /Variant, QuadatoVariant and QuadatoVersion below.
                                            string strVariant = quadatoProductVersions[nVersions];
                                            string strVersion = quadatoProductVariants[nVariants];

                                            string strFile = strExecutable;
                                            string strArguments = "";
                                            // Same split as in StartQuadatoInternal. Everything
                                            // from the first space after ".exe" is kept in
                                            // strArguments, with a leading space.
                                            int nPos = strFile.IndexOf(" ", strFile.IndexOf(".exe", StringComparison.OrdinalIgnoreCase));
                                            if (nPos > 0)
                                            {
                                                strFile = strFile.Remove(nPos);
                                                strArguments = " " + strExecutable.Remove(0, strFile.Length);
                                            }
                                            strFile = strFile.Trim();
                                            // Strips any mix of double quotes, single quotes,
                                            // backticks and acute accents from both ends of the
                                            // file path.
                                            char[] chain = { '"', '\'', '`', '´' };
                                            strFile = strFile.TrimStart(chain);
                                            strFile = strFile.TrimEnd(chain);

                                            // IndexOf with a string is case-sensitive here, so
                                            // only these two exact spellings trigger the rename.
                                            // Replace changes every occurrence in the path.
                                            bool bW3special = false;
                                            if (strFile.IndexOf("W3u.exe") > 0)
                                            {
                                                strFile = strFile.Replace("W3u", "Quadato");
                                                bW3special = true;
                                            }
                                            if (strFile.IndexOf("w3u.exe") > 0)
                                            {
                                                strFile = strFile.Replace("w3u", "Quadato");
                                                bW3special = true;
                                            }
                                            if (bW3special)
                                            {
                                                // Every occurrence of the first-level subkey name in
                                                // the path is replaced too. With strVariant "V1",
                                                // "C:\X\V1\Bin\W3u.exe" becomes
                                                // "C:\X\Platform\Bin\Quadato.exe".
                                                strFile = strFile.Replace(strVariant, "Platform");
                                            }

                                            // Only commands whose file exists on disk are listed.
                                            // Errors from building the path are caught below and
                                            // skip that entry.
                                            FileInfo fiFile = new FileInfo(strFile);
                                            if (fiFile != null)
                                            {
                                                if (fiFile.Exists)
                                                {
                                                    QuadatoServerData serverData = new QuadatoServerData();
                                                    // With file "C:\A\Quadato.exe", strVariant "V1" and
                                                    // no extra arguments, the path becomes
                                                    // "\"C:\A\Quadato.exe\" /Variant:\"V1\"".
                                                    serverData.QuadatoPath = "\"" + strFile + "\" /Variant:\"" + strVariant + "\"" + strArguments;
                                                    serverData.QuadatoVariant = strVariant;
                                                    serverData.QuadatoVersion = strVersion;
                                                    //find bit size
                                                    string strPath3 = strPath + "\\" + quadatoProductVariants[nVariants] + @"\InstallInfo\Properties";
                                                    RegistryKey installProperties = rBaseKey.OpenSubKey(strPath3);
                                                    if (installProperties != null)
                                                    {
                                                        // Any ApplicationTargetSystem text containing "64"
                                                        // sets Is64Bit. A missing value makes Contains
                                                        // throw, which the surrounding catch absorbs, so
                                                        // that entry is not listed.
                                                        string strBits = (string)(installProperties.GetValue("ApplicationTargetSystem"));
                                                        if (strBits.Contains("64"))
                                                        {
                                                            serverData.Is64Bit = true;
                                                        }
                                                        else
                                                        {
                                                            serverData.Is64Bit = false;
                                                        }
                                                        string strAppType = installProperties.GetValue("ApplicationType") as string;
                                                        // The continue moves to the next second-level subkey
                                                        // without adding this one. Entries with no
                                                        // InstallInfo\Properties key are added without this
                                                        // check.
                                                        if (!canUseApplicationType(strAppType))
                                                        {//11- vorbild || 99 - to remove
                                                            continue;
                                                        }
                                                    }
                                                    lQuadatoVersions.Add(serverData);
                                                }
                                            }
                                        }
                                        catch (Exception /*exFile*/)
                                        {
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private bool canUseApplicationType(string strAppType)
        {
            // Returns false only for the exact texts "11" and "99". Null, empty or any other type
            // is accepted.
            if (!string.IsNullOrEmpty(strAppType))
            {
                // 11 = vorbild, 99 = to remove
                if (strAppType.Equals("11") || (strAppType.Equals("99")))
                {
                    return false;
                }
            }
            return true;
        }

        //--------------------------------------------------------------
        /// <summary>
        /// get installed Quadato versions
        /// </summary>
        //--------------------------------------------------------------
        private void GetInstalledQuadatoVersionsInternal(ref List<QuadatoServerData> lQuadatoVersions)
        {
            // The caller's list is cleared, then filled from the local-machine 32-bit view and
            // then the 64-bit view. Entries found in both views are not merged.
            lQuadatoVersions.Clear();

            // read Quadato Version infos from 32 Bit section
            RegistryKey rBaseKey = null;
            try
            {
                // A failure in one view is ignored, so the other view is still read. Each base key
                // is closed in its finally block.
                rBaseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                GetInstalledQuadatoVersionsInternal2(rBaseKey, ref lQuadatoVersions);
            }
            catch (Exception /*ex32*/)
            {
            }
            finally
            {
                if (rBaseKey != null)
                {
                    rBaseKey.Close();
                }
            }

            // read Quadato Version infos from 64 Bit section
            rBaseKey = null;
            try
            {
                // The 64-bit view is read after the 32-bit one, so its entries come later in the
                // list.
                rBaseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                GetInstalledQuadatoVersionsInternal2(rBaseKey, ref lQuadatoVersions);
            }
            catch (Exception /*ex64*/)
            {
            }
            finally
            {
                if (rBaseKey != null)
                {
                    rBaseKey.Close();
                }
            }
        }

        #endregion Helper Funktions

        #endregion PRIVATE METHODS
    }
}
