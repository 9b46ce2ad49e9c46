// Host stand-in (not the real platform): the host's archive tool, handing 7z archives (EDZ files) on to the SharpCompress
// package; and the host's web namespace the parts-management add-in (023) imports.
using System.Linq;
using SharpCompress.Archives;
using SharpCompress.Archives.SevenZip;
using SharpCompress.Common;

namespace Quadato.ObsaDex.Tools
{
    public static partial class ArchiverPack
    {
        /// <summary>Unpacks the files of the 7z archive into the folder, keeping their sub-folders; a missing file throws.</summary>
        public static void unpackFiles7z(string strFile, string strFolder)
        {
            using (var archive = SevenZipArchive.Open(strFile))
                foreach (var entry in archive.Entries.Where(e => !e.IsDirectory))
                    entry.WriteToDirectory(strFolder, new ExtractionOptions { ExtractFullPath = true, Overwrite = true });
        }
    }
}

namespace Quadato.ObsaDex.Web { internal class Namespace023 { } }
