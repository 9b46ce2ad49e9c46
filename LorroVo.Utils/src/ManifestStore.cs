/*
 * Abstract source of manifest data. Derived stores build the URL of a package manifest and a
 * download link for an item, and fetch an item into a given file, taking the checksum and async
 * flags.
 */
using System;
using Quadato.DorvaLix.Base;
using Quadato.SOA.Utils;


namespace LorroVo.Utils
{
    public abstract class ManifestStore
    {
        public abstract String getManifestUrl(String manifestName);
        public abstract String getManifestItemDownloadLink(PackageItem pi, String partnr, String baseUrl = "");
        public abstract void getManifestItem(String targetFilename, PackageItem pi, String partnr, Progress progress, bool verifyChecksum, bool asyndDownloadImport);
    }
}
