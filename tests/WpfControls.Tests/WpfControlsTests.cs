/*
 * Tests for WPF control persistence and for the info service's reachability check. Each instance
 * points the settings variable at its own empty temporary file and removes both in Dispose. That
 * works because xUnit creates a new instance for every test. The element-state tests write keys in
 * the form prefix.element.property, load them under one prefix and save them under another. The
 * reachability test runs a small HttpListener that accepts a single page.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Quadato.DorvaLix.Base;
using Quadato.IxmeZo.EEplanInfoView;
using Quadato.ObsaDex.WPF.Controls.Persistency;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WpfControls.Tests
{
    public class WpfControlsTests : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates the file empty, which the empty-state test relies on.
        /// </summary>
        private readonly string m_settings = Path.GetTempFileName();

        public WpfControlsTests()
        {
            Environment.SetEnvironmentVariable("QUADATO_SETTINGS", m_settings);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("QUADATO_SETTINGS", null);
            File.Delete(m_settings);
        }

        [Fact]
        public void ElementStateIsLoadedAndSavedThroughHostSettings()
        {
            var settings = new Settings();
            settings.SetStringSetting("BSClientJobStatus.lvJobs.Width", "120", 0);
            settings.SetStringSetting("BSClientJobStatus.lvJobs.a@b", "x", 0);
            settings.SetStringSetting("BSClientJobStatus.btn.Height", "5", 0);
            // A key already under the target prefix. Save is expected to remove it.
            settings.SetStringSetting("Copy.stale.Width", "1", 0);

            var state = new ElementStateCollection();
            state.Load("BSClientJobStatus");
            // Everything loaded under the first prefix is written under "Copy", with the element
            // and property parts kept, including the "@" name.
            state.Save("Copy");

            Assert.Equal("120", settings.GetStringSetting("Copy.lvJobs.Width", 0));
            Assert.Equal("x", settings.GetStringSetting("Copy.lvJobs.a@b", 0));
            Assert.Equal("5", settings.GetStringSetting("Copy.btn.Height", 0));
            Assert.False(settings.ExistSetting("Copy.stale.Width"));
        }

        [Fact]
        public void EmptyElementStateLoadsWithoutErrorAndSavesNothing()
        {
            var state = new ElementStateCollection();
            state.Load("BSClientJobStatus");
            state.Save("Copy");
            // Loading and saving with no stored keys leaves the settings file empty.
            Assert.Equal("", File.ReadAllText(m_settings));
        }

        [Fact]
        public void InfoServiceTellsReachablePagesFromUnreachableOnes()
        {
            int port = FreePort();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                // Background thread, so it cannot keep the test process alive.
                new Thread(() =>
                {
                    while (listener.IsListening)
                    {
                        try
                        {
                            HttpListenerContext ctx = listener.GetContext();
                            // Only /start.html gets 200; every other path gets 404.
                            ctx.Response.StatusCode = ctx.Request.Url.AbsolutePath == "/start.html" ? 200 : 404;
                            ctx.Response.Close();
                        }
                        catch (Exception) { }
                    }
                }) { IsBackground = true }.Start();

                Assert.True(EEplanInfoService.IsWebAddressReachable("http://127.0.0.1:" + port + "/start.html"));
                Assert.False(EEplanInfoService.IsWebAddressReachable("http://127.0.0.1:" + port + "/missing.html"));
            }
            // The listener is disposed by now, and a newly chosen free port has nothing listening
            // on it.
            Assert.False(EEplanInfoService.IsWebAddressReachable("http://127.0.0.1:" + FreePort() + "/start.html"));
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick an unused loopback port, and stopping the listener
            // releases it again.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
    }
}
