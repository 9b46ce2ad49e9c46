/*
 * Writes tagged diagnostic lines to a log file named after the start time, in a fixed subfolder
 * under the shared public folder. A lazily created single instance opens the file in its
 * constructor. WriteLogging filters each message by type and level and flushes after every line.
 * If the file cannot be opened, an error box is shown and all later writes are dropped.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace eDownloadManager
{
    public class Logging
    {
        public enum MessageType
        {
            Error,
            Warning,
            Message
        }

        public enum MessageLevel
        {
            Standard = 0,
            Extended = 1,
            Advanced = 2,
            Verbose = 3
        }
        public const int SECURE_DEBUG_LEVEL = 4;

        private static Logging m_instance = null;
        private string m_LogPath = "";
        private string m_LogFilePath = "";
        private StreamWriter m_LogFile = null;
        private int m_DebugLevel = 0;
        private object m_oLock = new object();
        /// <summary>
        /// Taken from the hash of the creation time; it is not written into log lines.
        /// </summary>
        private int m_iSessionId = DateTime.Now.GetHashCode();
    
        /// <summary>
        /// The first access creates the instance, which also creates the folders and opens the log
        /// file.
        /// </summary>
        public static Logging Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new Logging();
                }
                return m_instance;
            }
        }

        /// <summary>
        /// The file is opened before DebugLevel is set. Level 0 means every message is written.
        /// </summary>
        private Logging()
        {
            LogFileGetConfig();
            LogFileOpen();
            // set to standard Logging
            DebugLevel = 0;

        }
        /// <summary>
        /// Setting the name creates its directory when needed but leaves the open writer alone, so
        /// output keeps going to the file opened at start.
        /// </summary>
        public string LogFileName
        {
            get { return m_LogFilePath; }
            set
            {
                string s = System.IO.Path.GetDirectoryName(value);
                if (!Directory.Exists(s))
                {
                    Directory.CreateDirectory(s);
                }
                m_LogFilePath = value;
            }
        }
        public int DebugLevel
        {
            get { return m_DebugLevel; }
            set { m_DebugLevel = value; }
        }
        public int Session
        {
            get { return m_iSessionId; }
            set { m_iSessionId = value; }
        }

        public void WriteOSInformation()
        {
            WriteLogging(string.Format("Version String: {0}", OS.Version), MessageType.Message, MessageLevel.Standard);
            WriteLogging(string.Format("Service Pack: {0}", string.IsNullOrEmpty(System.Environment.OSVersion.ServicePack) ? "none" : System.Environment.OSVersion.ServicePack), MessageType.Message, MessageLevel.Standard);
            WriteLogging(string.Format("Version: {0}.{1}.{2}.{3}.{4}.{5}",
                System.Environment.OSVersion.Version.Major,
                System.Environment.OSVersion.Version.MajorRevision,
                System.Environment.OSVersion.Version.Minor,
                System.Environment.OSVersion.Version.MinorRevision,
                System.Environment.OSVersion.Version.Build,
                System.Environment.OSVersion.Version.Revision
                ), MessageType.Message, MessageLevel.Standard);
            WriteLogging(string.Format("ProcessorArchitecture: {0}", OS.ProcessorArchitecture), MessageType.Message, MessageLevel.Standard);
            WriteLogging(string.Format("NumberOfProcessors: {0}", OS.NumberOfProcessors), MessageType.Message, MessageLevel.Standard);
            WriteLogging(string.Format("CurrentlyUsedAssemblies:\r\n{0}", OS.CurrentlyUsedAssemblies), MessageType.Message, MessageLevel.Standard);
        }
        public void WriteLogging(string Text, MessageType Type, MessageLevel iDebugLevel)
        {
            if (m_LogFile != null)
            {
                int iLevel = (int)iDebugLevel;
                // A line is written when DebugLevel is 0, when the message is an Error, or when
                // the message level does not exceed DebugLevel. With DebugLevel 1, Standard and
                // Extended messages pass and an Advanced warning is dropped, but a Verbose error
                // still passes.
                if (DebugLevel == 0 || Type == MessageType.Error || iLevel <= DebugLevel)
                {
                    // Each line is a fixed prefix, then the type and level names in brackets, then
                    // the text, such as "[Warning] [Extended] text".
                    m_LogFile.WriteLine("QUADATO (c) [" + Type.ToString() + "] [" + iDebugLevel.ToString() + "] " + Text);
                    // Flushing after each line keeps the file complete if the process ends
                    // abruptly, at the cost of one disk write per message.
                    m_LogFile.Flush();
                }
            }
        }

        public void LogFileGetConfig()
        {

        }

        public void LogFileOpen()
        {
            string sRoot;
            // PUBLIC holds the shared user profile folder. When it is not set, the common
            // application data folder is used instead.
            sRoot = Environment.GetEnvironmentVariable("PUBLIC");
            if (sRoot == null)
            {
                sRoot = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            }
            string s = sRoot + "\\QUADATO";
            if (!Directory.Exists(s))
            {
                Directory.CreateDirectory(s);
            }

            s += "\\Download";
            if (!Directory.Exists(s))
            {
                Directory.CreateDirectory(s);
            }
            m_LogPath = s;
            // The file name has second resolution (Download_yyyy-MM-dd_HH-mm-ss.log). Two
            // instances started in the same second get the same name, and the second one appends
            // rather than overwrites.
            string t = String.Format("{0:yyyy-MM-dd_HH-mm-ss}", DateTime.Now);
            m_LogFilePath = s + "\\Download_" + t + ".log";
            try
            {
                FileStream fileStream;
                if (System.IO.File.Exists(m_LogFilePath))
                {
                    fileStream = System.IO.File.Open(m_LogFilePath, System.IO.FileMode.Append,
                                                     System.IO.FileAccess.Write);
                }
                else
                {
                    fileStream = System.IO.File.Open(m_LogFilePath, System.IO.FileMode.Create,
                                                     System.IO.FileAccess.Write);
                }
                m_LogFile = new StreamWriter(fileStream);
            }
            catch (Exception e)
            {
                // After a failure m_LogFile stays null, so WriteLogging does nothing from then on.
                MessageBox.Show(e.ToString(), "Error open file " + m_LogFilePath);
            }
        }


    }
}
