/*
 * Checks XmlVersion reading a version document whose minor, patch and build elements are empty,
 * and AsyncDownloader fetching a one-package manifest from file URIs inside a fresh temporary
 * folder. The downloader test starts the download and then polls ReadyToImport up to 100 times at
 * 100 ms, about ten seconds, before it asserts.
 */
using System;
using System.IO;
using System.Threading;
using LorroVo.Utils;
using LorroVo.Utils.AsyncDownloader;
using Quadato.SOA.Utils;
using Xunit;

namespace DataPortal.Tests
{
    /// <summary>028's background downloader and 026's version document, without the portal.</summary>
    public class UtilsTests
    {
        [Fact]
        public void VersionDocumentWithEmptyMinorPatchAndBuildLevelIsRead()
        {
            var version = new XmlVersion("<indoc><info.version name=\"edp\"><info.major>3</info.major><info.minor/><info.patchlevel/><info.buildlevel/></info.version></indoc>", true);
            Assert.True(version.OK);
            Assert.Equal("3", version.Major);
        }

        [Fact]
        public void AsyncDownloaderIsReadyToImportWhenItLeavesOutAnOptionalItem()
        {
            string root = Path.Combine(Path.GetTempPath(), "utils-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            string source = Path.Combine(root, "u1.pdf");
            // "document bytes" is 14 ASCII characters, which matches the Filesize of 14 given to
            // both items; both items download the same source file.
            File.WriteAllText(source, "document bytes");
            var package = new Package { Key = "U1" };
            package.Items.Add(new PackageItem { Type = "document", Locator = "u1.pdf", Filesize = "14", DownloadLink = new Uri(source).AbsoluteUri });
            package.Items.Add(new PackageItem { Type = "document", Locator = "u1.extra.pdf", Filesize = "14", DownloadLink = new Uri(source).AbsoluteUri, Optional = true });
            var manifest = new Manifest();
            manifest.ManifestPackages.Add(package);

            var downloader = new AsyncDownloader();
            downloader.DownloadState.DownloadDirectoryPath = Path.Combine(root, "download");
            downloader.AddToDownloadAsync(manifest);
            for (int i = 0; i < 100 && !downloader.ReadyToImport; i++)
                Thread.Sleep(100);
            Assert.True(downloader.ReadyToImport);
            // The expected count covers both items, the optional one included.
            Assert.Equal("2/2", downloader.FilesLeft);
        }
    }
}
