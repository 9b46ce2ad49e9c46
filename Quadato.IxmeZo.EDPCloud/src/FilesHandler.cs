/*
 * Exposes string-returning operations to COM callers. They store files sent as base64 data URLs,
 * rebuild files uploaded in numbered parts, and unpack a rebuilt zip in its own folder. Every
 * public method builds a Result, collects error messages or the produced path in it, and returns
 * result.PrepareData(); exceptions are caught into the same Result and never thrown. Each public
 * pair differs only in how FilesHelper builds the target path: the plain form uses the hash, a
 * parsed file type and a locator, while the HashBased form uses only the hash and locator.
 * Join-and-unzip unzips only when the join left the Result valid.
 */
using Quadato.DorvaLix.Base;
using Quadato.IxmeZo.EDPCloud.Model;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;

namespace Quadato.IxmeZo.EDPCloud
{
    /// <summary>
    /// With an AutoDual class interface, COM clients bind to the public method signatures directly,
    /// so renaming or reordering them changes what those clients see.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class FilesHandler
    {
        /// <summary>
        /// Arguments are checked in order: hash, type, locator, then data. The method returns at
        /// the first failing check, so only that one problem is reported.
        /// </summary>
        public string SaveBase64(string hash, string type, string locator, string base64Data)
        {
            var result = new Result();
            try
            {
                if (string.IsNullOrEmpty(hash))
                {
                    result.AddErrorMessage(Resources.IDS_ERR_EMPTY_HASH, "");
                    return result.PrepareData();
                }

                // ParseStringToFileType returns Undefined for a type string it does not recognise.
                var fileType = Helper.ParseStringToFileType(type);
                if (fileType == FileType.Undefined)
                {
                    result.AddErrorMessage(Resources.IDS_ERR_CANNOT_PARSE_FILE_TYPE, "");
                    return result.PrepareData();
                }

                if (string.IsNullOrEmpty(locator))
                {
                    result.AddErrorMessage(Resources.IDS_ERR_EMPTY_LOCATOR, "");
                    return result.PrepareData();
                }

                if (string.IsNullOrEmpty(base64Data))
                {
                    result.AddErrorMessage(Resources.IDS_ERR_EMPTY_BASE64, "");
                    return result.PrepareData();
                }

                byte[] data;
                // Expects a data URL such as "data:...;base64,<payload>". Only the text between
                // the first and second comma is decoded. Input with no comma is rejected before
                // any decoding.
                if (!base64Data.Contains(",") || !TryConvertFromBase64String(base64Data.Split(',')[1], out data))
                {
                    result.AddErrorMessage(Resources.IDS_ERR_INVALID_BASE64, "");
                    return result.PrepareData();
                }

                // FilesHelper supplies the target file path, and the private SaveBase64 below
                // creates its folder and writes the bytes.
                var destination = FilesHelper.GetTmpFolderPath(hash, fileType, locator);
                var savedPath = SaveBase64(destination, data);
                result.AddOperationResult(savedPath);
                return result.PrepareData();
            }
            catch (Exception e)
            {
                result.AddErrorMessage(e.Message, "");
                return result.PrepareData();
            }
        }

        /// <summary>
        /// Follows the same flow as SaveBase64 but takes no file type, so the target path is built
        /// from hash and locator alone.
        /// </summary>
        public string SaveBase64HashBased(string hash, string locator, string base64Data)
        {
            var result = new Result();
            try
            {
                if (string.IsNullOrEmpty(hash))
                {
                    result.AddErrorMessage(Resources.IDS_ERR_EMPTY_HASH, "");
                    return result.PrepareData();
                }

                if (string.IsNullOrEmpty(locator))
                {
                    result.AddErrorMessage(Resources.IDS_ERR_EMPTY_LOCATOR, "");
                    return result.PrepareData();
                }

                if (string.IsNullOrEmpty(base64Data))
                {
                    result.AddErrorMessage(Resources.IDS_ERR_EMPTY_BASE64, "");
                    return result.PrepareData();
                }

                byte[] data;
                if (!base64Data.Contains(",") || !TryConvertFromBase64String(base64Data.Split(',')[1], out data))
                {
                    result.AddErrorMessage(Resources.IDS_ERR_INVALID_BASE64, "");
                    return result.PrepareData();
                }

                var destination = FilesHelper.GetTmpFolderPath(hash, locator);
                var savedPath = SaveBase64(destination, data);
                result.AddOperationResult(savedPath);
                return result.PrepareData();
            }
            catch (Exception e)
            {
                result.AddErrorMessage(e.Message, "");
                return result.PrepareData();
            }
        }

        /// <summary>
        /// FileMode.Create overwrites any existing file at destination. The method returns the same
        /// path it was given.
        /// </summary>
        private string SaveBase64(string destination, byte[] data64)
        {
            // Strips the file name text from the path to get its folder; for example,
            // "C:\tmp\h\a.zip" gives "C:\tmp\h\".
            var dir = destination.Replace(Path.GetFileName(destination), "");
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            using (var writer = new BinaryWriter(new FileStream(destination, FileMode.Create)))
            {
                writer.Write(data64);
            }
            return destination;
        }

        /// <summary>
        /// FilesHelper.CreateOutputPath turns hash, type and firstPartFileLocation into the joined
        /// file's path, or adds an error to result. The IsNotValid check stops before any file is
        /// touched.
        /// </summary>
        public string JoinFiles(string hash, string type, string firstPartFileLocation)
        {
            var result = new Result();
            try
            {
                var outputPath = string.Empty;
                FilesHelper.CreateOutputPath(hash, type, firstPartFileLocation, ref result, ref outputPath);
                if (result.IsNotValid)
                {
                    return result.PrepareData();
                }

                JoinFiles(outputPath, ref result);
                return result.PrepareData();
            }
            catch (Exception e)
            {
                result.AddErrorMessage(e.Message, "");
                return result.PrepareData();
            }
        }

        public string JoinFilesHashBased(string hash, string firstPartFileLocation)
        {
            var result = new Result();
            try
            {
                var outputPath = string.Empty;
                FilesHelper.CreateOutputPath(hash, firstPartFileLocation, ref result, ref outputPath);
                if (result.IsNotValid)
                {
                    return result.PrepareData();
                }

                JoinFiles(outputPath, ref result);
                return result.PrepareData();
            }
            catch (Exception e)
            {
                result.AddErrorMessage(e.Message, "");
                return result.PrepareData();
            }
        }

        /// <summary>
        /// Appends every file named "&lt;output&gt;.part.*" in the output folder into the output
        /// file, deleting each part once it is copied. On success it records outputPath in result.
        /// Problems go into result rather than being thrown.
        /// </summary>
        private void JoinFiles(string outputPath, ref Result result)
        {
            try
            {
                // Any earlier output file is removed first, even when no parts turn out to be
                // present.
                if (File.Exists(outputPath))
                {
                    File.Delete(outputPath);
                }

                var filesDirectory = Path.GetDirectoryName(outputPath);
                if (string.IsNullOrEmpty(filesDirectory))
                {
                    result.AddErrorMessage(Resources.IDS_ERR_INVALID_DIRECTORY, "");
                    return;
                }

                var filter = Path.GetFileName(outputPath) + ".part.*";
                // Sorting by length before ordinal order keeps numeric suffixes in sequence:
                // "a.part.2" comes before "a.part.10" because it is shorter, while "a.part.1" and
                // "a.part.2" have the same length and are compared ordinally.
                var partFiles = Directory.GetFiles(filesDirectory, filter).OrderBy(f => f.Length).ThenBy(f => f, StringComparer.Ordinal).ToArray();
                if (partFiles.Length == 0)
                {
                    result.AddErrorMessage(Resources.IDS_ERR_NO_FILES_TO_JOIN, "");
                    return;
                }

                using (var output = File.Create(outputPath))
                {
                    foreach (var filePath in partFiles)
                    {
                        using (var input = File.OpenRead(filePath))
                        {
                            input.CopyTo(output);
                        }

                        // Each part is deleted right after its bytes are copied. A failure
                        // mid-loop therefore leaves only the not-yet-copied parts on disk, next to
                        // a partly written output.
                        File.Delete(filePath);
                    }
                }

                result.AddOperationResult(outputPath);
            }
            catch (Exception e)
            {
                result.AddErrorMessage(e.Message, "");
            }
        }

        /// <summary>
        /// Joins the parts into the zip, then extracts it into the same folder. The zip itself is
        /// deleted afterwards.
        /// </summary>
        public string JoinAndUnzipFiles(string hash, string type, string firstPartZipLocation)
        {
            var result = new Result();
            try
            {
                var outputPath = string.Empty;
                FilesHelper.CreateOutputPath(hash, type, firstPartZipLocation, ref result, ref outputPath);
                if (result.IsNotValid)
                {
                    return result.PrepareData();
                }

                JoinFiles(outputPath, ref result);
                if (result.IsNotValid)
                {
                    return result.PrepareData();
                }

                JoinAndUnzipFiles(outputPath, ref result);
                return result.PrepareData();
            }
            catch (Exception e)
            {
                result.AddErrorMessage(e.Message, "");
                return result.PrepareData();
            }
        }

        public string JoinAndUnzipFilesHashBased(string hash, string firstPartZipLocation)
        {
            var result = new Result();
            try
            {
                var outputPath = string.Empty;
                FilesHelper.CreateOutputPath(hash, firstPartZipLocation, ref result, ref outputPath);
                if (result.IsNotValid)
                {
                    return result.PrepareData();
                }

                JoinFiles(outputPath, ref result);
                if (result.IsNotValid)
                {
                    return result.PrepareData();
                }

                JoinAndUnzipFiles(outputPath, ref result);
                return result.PrepareData();
            }
            catch (Exception e)
            {
                result.AddErrorMessage(e.Message, "");
                return result.PrepareData();
            }
        }

        /// <summary>
        /// Extracts every file entry into the archive's folder, keeping entry subfolders, and
        /// records the last extracted path in result. The finally block deletes the archive whether
        /// or not extraction succeeded.
        /// </summary>
        private void JoinAndUnzipFiles(string zippedFilePath, ref Result result)
        {
            try
            {
                if (!File.Exists(zippedFilePath))
                {
                    result.AddErrorMessage(Resources.IDS_ERR_FILE_TO_UNZIP_NOT_EXIST, "");
                    return;
                }

                // Stays empty when the archive holds only folder entries, and that empty value is
                // then what gets reported.
                string outputPath = string.Empty;
                var extractDirectory = Path.GetDirectoryName(zippedFilePath);
                using (ZipArchive archive = ZipFile.OpenRead(zippedFilePath))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        if (string.IsNullOrEmpty(entry.Name))
                        {
                            // folder entries carry no file name and hold nothing to extract
                            continue;
                        }
                        // Swaps the archive's file name for the entry's relative path; for
                        // example, "C:\tmp\a.zip" with entry "docs/x.pdf" gives
                        // "C:\tmp\docs/x.pdf".
                        outputPath =  zippedFilePath.Replace(Path.GetFileName(zippedFilePath), entry.FullName);
                        // Entry names containing ".." or a rooted path can resolve outside the
                        // folder. Such an archive is rejected at that entry, but entries extracted
                        // before it stay on disk.
                        if (!IsInsideDirectory(extractDirectory, outputPath))
                        {
                            result.AddErrorMessage(Resources.IDS_ERR_INVALID_PACKAGE, "");
                            return;
                        }
                        // ExtractToFile does not create missing folders, so the entry's subfolders
                        // are made here first; folders that already exist are left as they are.
                        Directory.CreateDirectory(Path.GetDirectoryName(outputPath));
                        entry.ExtractToFile(outputPath, true);
                    }
                }

                result.AddOperationResult(outputPath);
            }
            catch (Exception e)
            {
                result.AddErrorMessage(e.Message, "");
            }
            finally
            {
                File.Delete(zippedFilePath);
            }
        }

        /// <summary>
        /// Resolves both paths to full form and tests the prefix case-insensitively. A null or
        /// empty directory is treated as containing nothing.
        /// </summary>
        private static bool IsInsideDirectory(string directory, string path)
        {
            if (string.IsNullOrEmpty(directory))
            {
                return false;
            }

            var basePath = Path.GetFullPath(directory);
            // The trailing separator stops a sibling such as "C:\tmp\ab\f" from passing as inside
            // "C:\tmp\a".
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                basePath += Path.DirectorySeparatorChar;
            }

            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Wraps Convert.FromBase64String: on malformed input it returns false with data64 null
        /// instead of throwing.
        /// </summary>
        private static bool TryConvertFromBase64String(string base64Data, out byte[] data64)
        {
            data64 = null;
            try
            {
                data64 = Convert.FromBase64String(base64Data);
                return true;
            }
            catch (Exception e)
            {
                var ex = new BaseException(e.Message);
                ex.FixMessage();
                return false;
            }
        }
    }
}
