using System;
using System.IO;
using System.Windows.Forms;

using Quadato.DorvaLix.Base;

using System.ComponentModel;

namespace Quadato.SOA.Utils
{
    public class Downloader
    {
        private static object o = "";

        private System.Threading.EventWaitHandle finished = new System.Threading.AutoResetEvent(false);

        // additional progress bar
        private Quadato.DorvaLix.Base.Progress progress;

        // for the time out - reset, when progress comes
        private int timeoutCounter;

        // returns integer, if it is reasonable
        private int retVal;

        private System.Net.WebClient mWebClient;

        // constructor
        public Downloader(Quadato.DorvaLix.Base.Progress prg)
        {
            progress = prg;
            timeoutCounter = 0;
            retVal = 0;
        }

        private void DownloadFileCompletedCallback(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null && e.Error.Message != null)
            {
                retVal = -1;
                // 404 - File not found
                if (e.Error.Message.IndexOf("404") >= 0)
                    retVal = 404;
                // 503 - Service not reachable
                if (e.Error.Message.IndexOf("503") >= 0)
                    retVal = 503;
            }

            finished.Set();
        }

        private void DownloadProgressCallback(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            timeoutCounter = 0;

            // update the progress bar
            if (progress != null)
            {
                if (progress.Canceled())
                {
                    // cancel the download
                    if (mWebClient != null)
                        mWebClient.CancelAsync();
                }
                Application.DoEvents();
            }
        }

        /// <summary>
        /// method to download a single file
        /// </summary>
        /// <param name="u">URI of the file</param>
        /// <param name="filename">local file name (full path)</param>
        /// <returns>
        /// Superdownload:
        ///  it is possible to detect, if a file is missing (404) or not requestable (503 or something else)
        ///  but: due to the (absurd) flow of the http-class, it is only possible to get and display a
        ///       status integer, and retrieve following or precedented messages. there is no way to compare
        ///       different messages and retrive the queue number
        ///       that means we are never sure about missing files or downloaded file -
        ///       so a file is missing means: 100% missing
        ///       file is there means: only to 99.9% there
        /// </returns>
        public int downloadFile(Uri u, string filename)
        {
            retVal = 0;

            // using of the WebClient class
            using (System.Net.WebClient c = new System.Net.WebClient())
            {
                mWebClient = c;
                // install the event handlers for the webclient class
                // the eventhandler is required for the asynchronous download
                AsyncCompletedEventHandler eh = new AsyncCompletedEventHandler(DownloadFileCompletedCallback);
                c.DownloadFileCompleted += eh;

                // to display prgress
                c.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(DownloadProgressCallback);

                // start the download
                c.DownloadFileAsync(u, filename);

                Quadato.DorvaLix.Base.Progress prgDownload = new Quadato.DorvaLix.Base.Progress("SimpleProgress");
                prgDownload.BeginPart(100.0,"");
                int WAIT_TIME=10;                               // 10 millisecond wait
                int step = 10 * 1000;                           // 10 Seconds wait for the overall timeout
                prgDownload.SetNeededSteps(step/WAIT_TIME);
                prgDownload.SetAllowCancel(true);
                while (finished.WaitOne(WAIT_TIME,false) != true)
                {
                    prgDownload.Step(1);
                    System.Windows.Forms.Application.DoEvents();

                    // the timeoutcounter is reset by DownloadProgresscallback
                    // if the timeoutcounter reaches a 
                    // critial value break out
                    timeoutCounter++;

                    if (prgDownload.Canceled())
                    {
                        c.CancelAsync();
                        retVal = -1;
                        // wait until the transfer has released the file
                        while (!finished.WaitOne(WAIT_TIME, false))
                            Application.DoEvents();
                        break ;
                    }
                    if (timeoutCounter > 999)
                    {
                        // we are slow, Do you want to retry or cancel
                        if (EMessageBox.ShowRetryCancel(null, Utils.Properties.Resources.NoDownloadProgressQuestion,
                                                            Utils.Properties.Resources.NoDownloadProgressQuestionTitle)
                            == DialogResult.Cancel)
                        {
                            // download cancel the download
                            c.CancelAsync();
                            retVal = -1;
                            // wait until the transfer has released the file
                            while (!finished.WaitOne(WAIT_TIME, false))
                                Application.DoEvents();
                            // exit the loop
                            break;
                        }
                        else
                        {
                            // retry means continue waiting
                            timeoutCounter = 0;
                            prgDownload.SetNeededSteps(step / WAIT_TIME);
                        }
                    }
                }
                prgDownload.EndPart(true);
                prgDownload.Dispose();

                // after all remove handler
                c.DownloadFileCompleted -= eh;
                mWebClient = null;

                if (progress != null)
                    progress.Step(1);
            }
            return retVal;
        }
    }

    /// <summary>
    /// Some helper functions for downloads and file names
    /// </summary>
    public static class Web
    {
        /// <summary>
        /// wrapper to download simple files synchronous
        /// this method opens a little progress bar to display progress
        /// </summary>
        /// <param name="url">file to be downloaded</param>
        /// <param name="filename">local filename</param>
        /// <param name="prg">additional progress bar (e.g. overall progress)</param>
        /// <returns>
        /// the status of a (almost) synronous download
        /// </returns>
        public static int downloadFile(Uri url, string filename, Quadato.DorvaLix.Base.Progress prg)
        {
            string dirname = Path.GetDirectoryName(filename);
            if (!Directory.Exists(dirname))
            {
                Directory.CreateDirectory(dirname);
            }
            else if (File.Exists(filename))
            {
                File.Delete(filename);
            }

            Downloader d = new Downloader(prg);
            int retval = d.downloadFile(url, filename);

            if (retval != 0)
            {
                // download was not successfull, remove the file again
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }
            }
            return retval;
        }

        /// <summary>
        /// wrapper to download simple files synchronous
        /// </summary>
        /// <param name="url">file to be downloaded</param>
        /// <param name="filename">local filename</param>
        /// <returns></returns>
        public static int downloadFile(Uri url, string filename)
        {
            return downloadFile(url, filename, null);
        }

        /// <summary>
        /// Takes a string containing path and replaces separators and illegal characters by '_'.
        /// </summary>
        /// <param name="name">A string that contains a directory path.</param>
        /// <returns></returns>
        public static string fileify(string name)
        {
            string s = name;
            s = s.Replace(Path.DirectorySeparatorChar, '_');
            s = s.Replace(Path.AltDirectorySeparatorChar, '_');
            s = s.Replace(Path.VolumeSeparatorChar, '_');
            char[] p = Path.GetInvalidFileNameChars();
            foreach (char c in p)
            {
                s = s.Replace(c, '_');
            }
            return s;
        }

        /// <summary>
        /// get a name for temporary file or directory
        /// </summary>
        /// <param name="create">true: create a directory with the tempfile name from the system</param>
        /// <returns>name of the temporyry directory</returns>
        public static string getTempDir(bool create)
        {
            string s = Path.GetTempFileName();
            File.Delete(s);
            if (create)
            {
                Directory.CreateDirectory(s);
            }
            return s;
        }

        /// <summary>
        /// gets the filename
        /// if the the filename has the given extension, than return the filename without directory and extension
        /// returns null on error
        /// returns String.Empty on warning
        /// returns <paramref name="path"/> if the extension do not match
        /// 
        /// examples:
        /// 
        /// GetFileNameWithoutSpecificExtension(@"c:\scripts\thisfile.with.ext","ext") = "thisfile.with"
        /// GetFileNameWithoutSpecificExtension(@"c:\scripts\thisfile.with.ext","xxx") = @"c:\scripts\thisfile.with.ext"
        /// GetFileNameWithoutSpecificExtension(@"c:\scripts\thisfile.with.ext",null) = null
        /// GetFileNameWithoutSpecificExtension("","ext") = String.Empty
        /// 
        /// </summary>
        /// <param name="path">a full qualified path </param>
        /// <param name="extension">the extension</param>
        /// <returns></returns>
        public static string GetFileNameWithoutSpecificExtension(string path, string extension)
        {
            //returns null on error
            if (path == null || extension == null)
            {
                return null;
            }
            //returns String.Empty on warning
            if (path == String.Empty || extension == String.Empty)
            {
                return String.Empty;
            }
            //add . before extension is not done
            extension = "." + extension.TrimStart(".".ToCharArray());
            if (Path.GetExtension(path) == extension)
            {
                return Path.GetFileNameWithoutExtension(path);
            }
            //returns <paramref name="path"/> if the extension do not match
            return path;
        }
    }
}
