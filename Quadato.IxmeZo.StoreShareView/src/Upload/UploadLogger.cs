/*
 * Collects upload log lines in memory and writes them all to one file on request. The constructor
 * can carry over an earlier log and always adds the assembly file version and a "---" separator.
 * The add and write methods lock the list, so uploads on several threads can log at the same time.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Quadato.IxmeZo.StoreShareView.Upload
{
    public class UploadLogger
    {
        public string LogFileName { get; }

		List<string> uploadFileLog = new List<string>();

		public UploadLogger(string logFileName, bool extendLogFile)
		{
			this.LogFileName = logFileName;

			// The whole earlier log becomes one entry, followed by "*******". If reading fails,
			// the error message is logged in its place.
			if(extendLogFile)
			{
				try
				{
					using(StreamReader reader = new StreamReader(logFileName))
					{
						uploadFileLog.Add(reader.ReadToEnd());
						uploadFileLog.Add("*******");
					}
				}
				catch(Exception e)
				{
					uploadFileLog.Add(e.Message);
				}
			}

			try
			{
				var fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
				uploadFileLog.Add(fileVersionInfo.FileVersion);
			}
			catch(Exception e)
			{
				uploadFileLog.Add(e.Message);
			}

			uploadFileLog.Add("---");
		}

		public void AddLogEntry(string entry1, string entry2)
		{
			// entry1 plus ":" is padded to 12 characters, then a tab, entry2, a tab and the UTC
			// time. For example ("PAGE", "a.svg") gives "PAGE:       \ta.svg\t<time> (UTC)".
			AddLogEntryDirect(String.Format("{0,-12}\t{1}\t{2} (UTC)", entry1 + ":", entry2, DateTime.UtcNow));
		}

		public void AddLogEntryDirect(string entry)
        {
            lock(uploadFileLog)
            {
                uploadFileLog.Add(entry);
            }
        }

        public void AddLogEntryException(string entry, Exception exception)
        {
            AddLogEntryDirect(entry + ": " + exception.Message);
            if(exception is AggregateException)
            {
                var innerExceptions = ((AggregateException)exception).InnerExceptions;
                if(innerExceptions != null)
                {
                    foreach(var e in innerExceptions)
                        AddLogEntryDirect("- Upload EXCEPTION --- Type: " + e.GetType().Name + " --- Message: " + e.Message);
                }
            }
        }

        public void AddLogEntries(IEnumerable<string> entries)
        {
            lock(uploadFileLog)
            {
                uploadFileLog.AddRange(entries);
            }
        }

		public void WriteLogFile()
		{
			lock(uploadFileLog)
            {
                // Each call overwrites the file with all entries collected so far.
                using(StreamWriter sw = new StreamWriter(LogFileName))
				{
					foreach(var uploadLogEntry in uploadFileLog)
					{
						sw.WriteLine(uploadLogEntry);
					}
				}
			}
		}
    }
}
