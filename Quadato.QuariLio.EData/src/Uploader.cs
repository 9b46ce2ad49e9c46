/*
 * Uploads a local file to the data portal as a multipart/form-data POST and shows progress on the
 * calling thread while the transfer runs. uploadFileAsync starts uploadFile2, which does the HTTP
 * work on a thread-pool task. It then polls that task every 10 ms, pumping Windows Forms messages
 * and copying the shared progress fields into a Progress dialog. The worker writes progress
 * through SetProgressData under oProgressLock. The caller signals cancellation through
 * CancelUpload under oCancelLock, and the worker checks that flag after each buffer.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Quadato.DorvaLix.Base;

namespace Quadato.QuariLio.EData
{
	/// <summary>
	/// multipart file uploader
	/// </summary>
	class Uploader
	{
		/// <summary>
		/// The type chooses both the "action" form value and the form field name of the file part.
		/// </summary>
		public enum FileType { ZIPXMLPartsList, JSONPartsList, JSONPartCompareResult };

        // some data
        private int m_iCurrentPercentage = 0;
        /// <summary>
        /// Percentage already shown in the Progress dialog; only uploadFileAsync reads and writes
        /// it, inside oProgressLock, so a later call on the same instance starts from the last
        /// value.
        /// </summary>
        private int m_iCurrentPart = 0;
        /// <summary>
        /// Set by CancelUpload and never cleared in this class, so after one cancel any later
        /// upload on this instance stops after its first buffer.
        /// </summary>
        private bool m_bCancelUpload = false;
        private string m_strProgressText = string.Empty;

        // to make it threadsafe
        private readonly object oProgressLock = new object();
        private readonly object oCancelLock = new object();

        public Uploader()
        {
        }

        /// <summary>
        /// cancel Upload
        /// </summary>
        private void CancelUpload()
        {
            lock (oCancelLock)
            {
                m_bCancelUpload = true;
            }
        }

        /// <summary>
        /// is Cancel?
        /// </summary>
        /// <returns></returns>
        private bool IsUploadCancelled()
        {
            lock (oCancelLock)
            {
                return m_bCancelUpload;
            }
        }

        /// <summary>
        /// set Progress Data to make it threadsafe
        /// </summary>
        /// <param name="iUploadPercentage"></param>
        /// <param name="strProgressText"></param>
        private void SetProgressData(int iUploadPercentage, string strProgressText = "")
        {
            lock (oProgressLock)
            {
                m_iCurrentPercentage = iUploadPercentage;
                m_strProgressText = strProgressText;
            }
        }

		/// <summary>
		/// file uploader
		/// </summary>
		/// <param name="strFilePath"></param>
		/// <param name="fileType"></param>
		/// <returns></returns>
		public bool uploadFileAsync(string strFilePath, FileType fileType)
		{
			Task<bool> task = uploadFile2(strFilePath, fileType);

			using (Progress progress = new Progress("SimpleProgress"))
			{
				while (task.IsCompleted == false)
				{
					// Returns false at once; the worker only sees the flag at its next buffer
					// check, so the task can still be running after this returns.
					if (progress.Canceled())
					{
                        CancelUpload();
						return false;
					}

					lock (oProgressLock)
					{
						// The dialog advances by the difference since the last update; e.g. worker
						// at 40 and shown 25 adds a part of 15, then m_iCurrentPart becomes 40.
						// Because of the "greater than" test, a lower value never moves the bar
						// back.
						if (m_iCurrentPercentage > m_iCurrentPart)
						{
							progress.BeginPart(m_iCurrentPercentage - m_iCurrentPart, "");
							progress.EndPart();
							progress.SetActionText(m_strProgressText);
							m_iCurrentPart = m_iCurrentPercentage;
						}
					}
					// Blocks at most 10 ms, and DoEvents then keeps the window responsive while
					// this loop holds the UI thread.
					task.Wait(10);
                    System.Windows.Forms.Application.DoEvents();
				}
			}

			// Reached only after the task has completed; Result rethrows a worker exception
			// wrapped in an AggregateException.
			return task.Result;
		}

		/// <summary>
		/// a simple file uploader
		/// </summary>
		/// <param name="strFilePath"></param>
		/// <param name="fileType"></param>
		private async Task<bool> uploadFile2(string strFilePath, FileType fileType)
        {
			return await Task.Run(() =>
			{
				// Read chunk size, and also the unit used to count parts for progress.
				int iBufferLength = 1024 * 50; // 50kb

				using (System.IO.FileStream Fstream = System.IO.File.Open(strFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
				{
					// Total length of data to transfer.
					long lengthstream = Fstream.Length;

					System.Net.HttpWebRequest web = PortalLogin.CreateRequest(DataPortalUtils.GetLoginPortalLink());
					web.Timeout = 2139999999;
					web.Referer = DataPortalUtils.GetLoginPortalLink();
					web.CookieContainer = new System.Net.CookieContainer();
					web.Method = "POST";

					string boundary = "EPLANPARTSTOEDP";

					web.ContentType = "multipart/form-data; boundary=" + boundary;

					// string to write in the request (begin)
					string boundaryBegin = "--" + boundary;
					// The preamble holds two form fields, action and PHPSESSID, each written as
					// boundary line, header, blank line and value.
					string strBegin = boundaryBegin + Environment.NewLine;
					strBegin += "Content-Disposition: form-data; name=\"action\"" + Environment.NewLine;
					strBegin += Environment.NewLine;
					switch (fileType)
					{
						case FileType.ZIPXMLPartsList:
						case FileType.JSONPartsList:
							strBegin += "part-setlocalparts" + Environment.NewLine;
							break;
						case FileType.JSONPartCompareResult:
							strBegin += "part-setdifferences" + Environment.NewLine;
							break;
						default:
							break;
					}
					strBegin += boundaryBegin + Environment.NewLine;
					strBegin += "Content-Disposition: form-data; name=\"PHPSESSID\"" + Environment.NewLine;
					strBegin += Environment.NewLine;
					strBegin += PortalLogin.getSessionId() + Environment.NewLine;
					byte[] bytesBegin = Encoding.UTF8.GetBytes(strBegin);

					// string to write in the request (end)
					string strEnd = boundaryBegin + Environment.NewLine;
					// These bytes form the header of the file part and are written directly before
					// the raw file content.
					switch (fileType)
					{
						case FileType.ZIPXMLPartsList:
							strEnd += "Content-Disposition: form-data; name=\"file\"; filename=\"" + Path.GetFileName(Fstream.Name) + "\"" + Environment.NewLine;
							break;
						case FileType.JSONPartsList:
						case FileType.JSONPartCompareResult:
							strEnd += "Content-Disposition: form-data; name=\"json_file\"; filename=\"" + Path.GetFileName(Fstream.Name) + "\"" + Environment.NewLine;
							break;
						default:
							break;
					}
					strEnd += @"ContentType: text/plain" + Environment.NewLine;
					strEnd += Environment.NewLine;
					byte[] bytesEnd = Encoding.UTF8.GetBytes(strEnd);

					// string to close the request
					string strBoundaryEnd = Environment.NewLine + boundaryBegin + "--" + Environment.NewLine;
					byte[] bytesBoundaryEnd = Encoding.UTF8.GetBytes(strBoundaryEnd);

					// parts = ceiling(length / 51200), at least 1; e.g. 120000 bytes gives 2.34,
					// so 3 parts.
					int parts = 1;
					if (lengthstream > 0)
					{
						double dTotalParts = (double)lengthstream / (double)iBufferLength;
						int iTotalParts = (int)Math.Ceiling(dTotalParts);
						if (iTotalParts > 1)
						{
							parts = iTotalParts;
						}
					}

					// set the uploading percentages we want to achive
					long lengthmessage = 0;
					// ContentLength must match exactly what is written below: preamble, file part
					// header, file content and closing boundary.
					lengthmessage = bytesBegin.Length + bytesEnd.Length + Fstream.Length + bytesBoundaryEnd.Length;

					web.ContentLength = lengthmessage;
					using (System.IO.Stream output = web.GetRequestStream())
					{
						output.Write(bytesBegin, 0, bytesBegin.Length);

						output.Write(bytesEnd, 0, bytesEnd.Length);

						// make a buffer and use it to write the file data into the stream
						byte[] buffer = new byte[iBufferLength];
						int count = 0, totalBytes = 0;
						int part = 0;
						do
						{
							// The loop ends when Read returns 0; the cancel check still runs on
							// that final pass.
							count = Fstream.Read(buffer, 0, iBufferLength);
							if (count > 0)
							{
								// Each chunk moves progress toward 80% and clears the action text;
								// with 3 parts the chunks report 26, 53 and 80.
								totalBytes += count;
								output.Write(buffer, 0, count);

                                // update the progress data that must be threadsafe
								SetProgressData((int)(++part / (double)parts * 80)); /* update progress for 80% of the progress */
							}

							// was it cancelled?
							if (IsUploadCancelled())
							{
                                // user pressed abort then abort the connection and the loop
                                web.Abort();
                                // Abort drops the pending request, and returning false becomes the
                                // task's result.
                                return false;
							}
						} while (count > 0);

						// The closing boundary ends the body; 90% is then reported while the
						// server responds.
						output.Write(bytesBoundaryEnd, 0, bytesBoundaryEnd.Length);
						output.Close();

                        // update the progress data that must be threadsafe
                        SetProgressData(90, Properties.Resources.DataProcessing);

						// The response body is not read; getting and disposing the response only
						// waits for the server's answer, and an error status makes GetResponse
						// throw a WebException that faults the task.
						using (HttpWebResponse response = (HttpWebResponse)web.GetResponse())
						using (var responseStream = response.GetResponseStream())
						{
							if (responseStream != null)
							{
								using (StreamReader stream = new StreamReader(responseStream))
								{
									stream.Close();
								}
							}
							response.Close();
						}
					}
				}

				// Completed
				return true;
			});
		}
	}
}
