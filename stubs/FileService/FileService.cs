// Stand-in for the file service (WCF IFileService) that 005 Quadato.FileServer.Client calls;
// the real one is not in the repository. net.tcp without security on the address given, e.g.
// net.tcp://127.0.0.1:8733/FileService; a UNC path \\host\share\rest is the folder <root>/share/rest.
// Start: mono FileService.exe <address> <root folder>   (Enter stops it)
using System;
using System.IO;
using System.ServiceModel;
using Quadato.FileServer.Client.EFileService;

namespace FileService
{
    /// <summary>
    /// Start stores the root in a static field every service instance reads, then opens the host.
    /// LocalPath drops the empty leading parts and the host name before joining the rest under
    /// Root. Both copy methods create missing target folders and give 0 on success, or 1 on any
    /// exception.
    /// </summary>
    public class FileService : IFileService
    {
        public static string Root = "";

        public static ServiceHost Start(string sAddress, string sRoot)
        {
            Root = sRoot;
            ServiceHost host = new ServiceHost(typeof(FileService));
            host.AddServiceEndpoint(typeof(IFileService), new NetTcpBinding(SecurityMode.None), sAddress);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Start(args[0], args[1]);
            Console.WriteLine("FileService on " + args[0] + ", root " + args[1]);
            Console.ReadLine();
            host.Close();
        }

        // \\host\share\rest -> <Root>/share/rest
        static string LocalPath(string sUnc)
        {
            string[] parts = sUnc.Split('\\');
            return Path.Combine(Root, string.Join(Path.DirectorySeparatorChar.ToString(), parts, 3, parts.Length - 3));
        }

        public long CopyOneFile(string to, string from, bool fOverwrite)
        {
            try
            {
                string sTo = LocalPath(to);
                Directory.CreateDirectory(Path.GetDirectoryName(sTo));
                File.Copy(LocalPath(from), sTo, fOverwrite);
                return 0;
            }
            catch (Exception)
            {
                return 1;
            }
        }

        public long CopyOneDirectory(string to, string from, bool fOverwrite)
        {
            try
            {
                string sFrom = LocalPath(from), sTo = LocalPath(to);
                foreach (string sFile in Directory.GetFiles(sFrom, "*", SearchOption.AllDirectories))
                {
                    string sTarget = sTo + sFile.Substring(sFrom.Length);
                    Directory.CreateDirectory(Path.GetDirectoryName(sTarget));
                    File.Copy(sFile, sTarget, fOverwrite);
                }
                return 0;
            }
            catch (Exception)
            {
                return 1;
            }
        }
    }
}
