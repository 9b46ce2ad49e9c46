/*
 * Packs named files from a base directory into a new zip archive, and unpacks the first entry of a
 * base64-encoded zip to a file. Both methods pass stream ownership to the wrapping object and null
 * their own reference. The finally block therefore disposes the stream only if the wrapper was
 * never created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Quadato.IxmeZo.ECCloud
{
    public static class ZipHandler
    {
        public static void CreateZipArchive(string baseDir, IEnumerable<string> files, string archiveFile)
        {
            FileStream fs = null;
            try{
                // FileMode.Create overwrites an existing archive file.
                fs = new FileStream(archiveFile, FileMode.Create);
                using (var archive = new ZipArchive(fs, ZipArchiveMode.Create, false))
                {
                    fs = null; //archive takes responsibility for FileStream
                    foreach (var file in files)
                    {
                        var fileToBeZipped = Path.Combine(baseDir, file);
                        // Missing files are skipped silently. Each entry is named by the relative
                        // path given, so any folders in that path are kept inside the archive.
                        if (File.Exists(fileToBeZipped))
                        {
                            var zipEntry = archive.CreateEntry(file);
                            Stream stream = null;
                            try
                            {
                                stream = zipEntry.Open();
                                using (var binaryWriter = new BinaryWriter(stream))
                                {
                                    stream = null; //binaryWriter takes responsibility for stream
                                    // The whole file is read into memory before it is written to
                                    // the entry.
                                    var content = File.ReadAllBytes(Path.Combine(baseDir, file));
                                    binaryWriter.Write(content);
                                }
                            }
                            finally
                            {
                                stream?.Dispose();
                            }
                        }
                    }
                }
            }
            finally
            {
                fs?.Dispose();
            }
        }

        public static void ExtractFirstFileFromZipArchive(string filename, string zipfileAsBase64)
        {
            var zipFileBinary = Convert.FromBase64String(zipfileAsBase64);
            MemoryStream ms = null;
            try
            {
                ms = new MemoryStream(zipFileBinary, false);
                using (var archive = new ZipArchive(ms, ZipArchiveMode.Read, false))
                {
                    ms = null; //archive takes responsibility for MemoryStream
                    // Only the first entry is extracted, and an empty archive writes nothing.
                    // ExtractToFile throws if the target file already exists.
                    if (archive.Entries.Count > 0) {
                        archive.Entries[0].ExtractToFile(filename);
                    }
                }
            }
            finally
            {
                ms?.Dispose();
            }
        }
    }
}
