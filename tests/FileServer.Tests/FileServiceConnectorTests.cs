/*
 * Exercises a file-copy connector on plain local paths and through a WCF service host that serves
 * a temp folder on a loopback port. Each test gets its own temp root holding share/src/sub/a.txt
 * with "abc", and Dispose closes any host and deletes that root. Tests that need the service call
 * StartService first. The copy calls take the destination before the source, return 0 on success
 * and 1 on failure, and raise the ref flag when the service can't be reached.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Quadato.FileServer.Client;
using Xunit;

namespace FileServer.Tests
{
    public class FileServiceConnectorTests : IDisposable
    {
        /// <summary>
        /// A new root is made per instance, and xUnit builds one instance per test, so tests never
        /// share a tree.
        /// </summary>
        readonly string sRoot = Path.Combine(Path.GetTempPath(), "fst" + Guid.NewGuid().ToString("N"));
        readonly string sAddress;
        readonly FileServiceConnector c = new FileServiceConnector();
        ServiceHost host;
        bool fCommError;

        public FileServiceConnectorTests()
        {
            // Port 0 makes the OS choose a free port; the listener is stopped again so the service
            // host can bind that port.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            sAddress = "net.tcp://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/FileService";
            l.Stop();
            Directory.CreateDirectory(Path.Combine(sRoot, "share", "src", "sub"));
            File.WriteAllText(Path.Combine(sRoot, "share", "src", "sub", "a.txt"), "abc");
        }

        public void Dispose()
        {
            host?.Close();
            Directory.Delete(sRoot, true);
        }

        void StartService()
        {
            // The connector learns the service address only through InitFileService; if that
            // fails, the assertion message shows ErrorText.
            host = FileService.FileService.Start(sAddress, sRoot);
            Collection<string> cAddresses = new Collection<string> { sAddress };
            Assert.True(c.InitFileService(ref cAddresses), c.ErrorText);
        }

        string Share(string sRest) => Path.Combine(sRoot, "share", sRest);

        [Fact]
        public void CopiesLocallyWithoutService()
        {
            // Neither "dir" nor "new" exists yet, so these calls must create the destination
            // folders.
            Assert.Equal(0, c.doCopyDirectory(Share("dir"), Share("src"), false, ref fCommError));
            Assert.Equal(0, c.doCopyFile(Share("new/b.txt"), Share("src/sub/a.txt"), false, ref fCommError));
            Assert.False(fCommError);
            Assert.Equal("abc", File.ReadAllText(Share("dir/sub/a.txt")));
            Assert.Equal("abc", File.ReadAllText(Share("new/b.txt")));
        }

        [Fact]
        public void CopiesThroughService()
        {
            StartService();
            // The UNC share name "share" lines up with the "share" folder under the served root,
            // which is why the results are read back through Share.
            Assert.Equal(0, c.doCopyFile(@"\\127.0.0.1\share\one\b.txt", @"\\127.0.0.1\share\src\sub\a.txt", false, ref fCommError));
            Assert.False(fCommError, c.ErrorText);
            Assert.Equal(0, c.doCopyDirectory(@"\\127.0.0.1\share\dir", @"\\127.0.0.1\share\src", false, ref fCommError));
            Assert.False(fCommError, c.ErrorText);
            Assert.Equal("abc", File.ReadAllText(Share("one/b.txt")));
            Assert.Equal("abc", File.ReadAllText(Share("dir/sub/a.txt")));
        }

        [Fact]
        public void FallsBackLocallyWhenServiceIsDown()
        {
            StartService();
            // Closing the host after InitFileService leaves the connector pointing at a dead
            // address, so the copy fails with 1 and sets the flag.
            host.Close();
            Assert.Equal(1, c.doCopyFile(@"\\127.0.0.1\share\b.txt", @"\\127.0.0.1\share\src\sub\a.txt", false, ref fCommError));
            Assert.True(fCommError);
        }

        [Fact]
        public void TellsPathsOnTheServiceHost()
        {
            Assert.True(c.AreBothPathsOnSameServer(@"\\srv\s\a", @"\\srv\s\b"));
            Assert.False(c.AreBothPathsOnSameServer(@"\\srv\s\a", @"\\srv2\s\b"));
            Assert.Equal(@"D:\x\f", UncPath.GetUncFromLocalPath(@"D:\x\f"));
            StartService();
            Assert.True(c.AreBothPathsOnSameServerWithService(@"\\127.0.0.1\s\a", @"\\127.0.0.1\s\b"));
            Assert.False(c.AreBothPathsOnSameServerWithService(@"\\127.0.0.10\s\a", @"\\127.0.0.10\s\b"));
        }

        [Fact]
        public void MissingSourceGivesErrorCode()
        {
            Assert.Equal(1, c.doCopyFile(Share("b.txt"), Share("none.txt"), false, ref fCommError));
            Assert.NotEqual("", c.ErrorText);
            Assert.Equal(1, c.doCopyDirectory(Share("d"), Share("none"), false, ref fCommError));
            StartService();
            // A missing source through a live service fails with 1 but leaves the flag false,
            // which keeps copy errors apart from connection errors.
            Assert.Equal(1, c.doCopyFile(@"\\127.0.0.1\share\b.txt", @"\\127.0.0.1\share\none.txt", false, ref fCommError));
            Assert.False(fCommError);
        }

        [Fact]
        public void WritesLog()
        {
            // A fresh GUID keeps the match specific even though the log file in the temp folder
            // keeps the same name across runs.
            string sMessage = Guid.NewGuid().ToString();
            c.WriteLog(sMessage);
            Assert.Contains(sMessage, File.ReadAllText(Path.Combine(Path.GetTempPath(), "QuadatoFileService.log")));
        }
    }
}
