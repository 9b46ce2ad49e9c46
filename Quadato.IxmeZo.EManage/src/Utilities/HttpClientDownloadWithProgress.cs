/*
 * Downloads one file over HTTP with an Authorization header into a destination folder, named after
 * the response's Content-Disposition header, and reports progress through events. The async and
 * blocking entry points follow the same path. Each sends the request reading headers only,
 * resolves the file name (failing on a non-success status or a missing name), raises
 * DownloadStarted, then copies the body to disk in 8192-byte chunks. The token stops a copy by
 * throwing, while CancelDownload ends the loop after the current chunk. Dispose releases the
 * client created by the latest start call.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Quadato.IxmeZo.EManage.Utilities
{
    public class HttpClientDownloadWithProgress : IDisposable
    {
        public delegate void OnDownloadStartHandler(string fileName);
        public delegate void ProgressChangedHandler(long? totalFileSize, long totalBytesDownloaded,
            double? progressPercentage, HttpClientDownloadWithProgress client);
        private readonly string _accessToken;
        private readonly string _destinationFilePath;
        private readonly string _downloadUrl;
        private HttpClient _httpClient;
        private string _fileName;

        public event ProgressChangedHandler ProgressChanged;
        public event OnDownloadStartHandler DownloadStarted;
        /// <summary>
        /// Checked only at the end of each copy pass, so cancelling ends the loop without an
        /// exception, leaving the bytes already written.
        /// </summary>
        private bool Canceled { get; set; }

        public HttpClientDownloadWithProgress(string downloadUrl, string destinationFilePath, string accessToken)
        {
            _downloadUrl = downloadUrl;
            _destinationFilePath = destinationFilePath;
            _accessToken = accessToken;
        }
        public void CancelDownload()
        {
            Canceled = true;
        }
        public async Task StartDownloadAsync(CancellationToken cancellationToken)
        {
            // A one-day timeout keeps long transfers from hitting HttpClient's default 100-second
            // limit. Each start call creates a new client and replaces the field.
            _httpClient = new HttpClient { Timeout = TimeSpan.FromDays(1) };
            var request = HttpMessageFactory.GenerateAuthorizedMessage(HttpMethod.Get, _accessToken, _downloadUrl);

            // ResponseHeadersRead returns as soon as the headers arrive, so the body is streamed
            // to disk instead of buffered in memory.
            using (var response = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
            {
                _fileName = GetFileName(response);
                TriggerDownloadStarted(_fileName);
                await DownloadFileFromHttpResponseMessageAsync(response, cancellationToken);
            }
        }

        public void StartDownload(CancellationToken cancellationToken)
        {
            _httpClient = new HttpClient { Timeout = TimeSpan.FromDays(1) };
            var request = HttpMessageFactory.GenerateAuthorizedMessage(HttpMethod.Get, _accessToken, _downloadUrl);

            // Blocking variant; waiting on .Result means failures surface wrapped in an
            // AggregateException.
            using var response = _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).Result;
            _fileName = GetFileName(response);
            TriggerDownloadStarted(_fileName);
            DownloadFileFromHttpResponseMessage(response, cancellationToken);
        }

        private static string GetFileName(HttpResponseMessage response)
        {
            // The status is checked first, so error responses raise HttpRequestException before
            // the file-name check.
            response.EnsureSuccessStatusCode();

            var disposition = response.Content.Headers.ContentDisposition;
            // FileName is preferred, and FileNameStar is the fallback.
            var name = disposition?.FileName ?? disposition?.FileNameStar;
            if (string.IsNullOrWhiteSpace(name))
                throw new HttpRequestException("The response does not specify a file name.");

            // Surrounding quotes are trimmed, then any directory part is dropped; for example
            // "\"dir/a.zip\"" becomes "a.zip" under the destination folder.
            return Path.GetFileName(name.Trim('\"'));
        }

        private async Task DownloadFileFromHttpResponseMessageAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            response.EnsureSuccessStatusCode();

            // ContentLength is null when the server sends no length, and the reported percentage
            // is then null too.
            var totalBytes = response.Content.Headers.ContentLength;

            using (var contentStream = await response.Content.ReadAsStreamAsync())
                await ProcessContentStreamAsync(totalBytes, contentStream, cancellationToken);
        }

        private void DownloadFileFromHttpResponseMessage(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            response.EnsureSuccessStatusCode();

            var totalBytes = response.Content.Headers.ContentLength;

            using var contentStream = response.Content.ReadAsStreamAsync().Result;
            ProcessContentStream(totalBytes, contentStream, cancellationToken);
        }

        private async Task ProcessContentStreamAsync(long? totalDownloadSize, Stream contentStream, CancellationToken cancellationToken)
        {
            long totalBytesRead = 0L;
            long readCount = 0L;
            const int BUFFER_SIZE = 8192;
            var buffer = new byte[BUFFER_SIZE];
            bool isMoreToRead = true;

            // FileMode.Create overwrites an existing file of the same name. The stream is opened
            // for asynchronous I/O with the same buffer size as the read buffer.
            using (var fileStream = new FileStream(
                       Path.Combine(_destinationFilePath, _fileName),
                       FileMode.Create, FileAccess.Write, FileShare.None, BUFFER_SIZE, true))
            {
                do
                {
                    // The token is checked before each read; cancelling throws and leaves the
                    // partly written file behind.
                    cancellationToken.ThrowIfCancellationRequested();

                    var bytesRead = await contentStream.ReadAsync(buffer, 0, buffer.Length, cancellationToken);

                    // A zero-byte read marks the end of the stream. The final report makes
                    // listeners see the complete total even when the chunk count is not a multiple
                    // of 100.
                    if (bytesRead == 0)
                    {
                        isMoreToRead = false;
                        TriggerProgressChanged(totalDownloadSize, totalBytesRead);
                    }
                    else
                    {
                        await fileStream.WriteAsync(buffer, 0, bytesRead, cancellationToken);

                        totalBytesRead += bytesRead;
                        readCount++;

                        // Progress is reported every 100 chunks, which is at most 100 × 8192 =
                        // 819,200 bytes between reports, since reads may return fewer bytes.
                        if (readCount % 100 == 0)
                            TriggerProgressChanged(totalDownloadSize, totalBytesRead);
                    }
                }
                while (isMoreToRead && !Canceled);
            }
        }

        /// <summary>
        /// Blocking twin of ProcessContentStreamAsync, with the same loop but waiting on each read
        /// and write.
        /// </summary>
        private void ProcessContentStream(long? totalDownloadSize, Stream contentStream, CancellationToken cancellationToken)
        {
            long totalBytesRead = 0L;
            long readCount = 0L;
            const int BUFFER_SIZE = 8192;
            var buffer = new byte[BUFFER_SIZE];
            bool isMoreToRead = true;

            using (var fileStream = new FileStream(
                       Path.Combine(_destinationFilePath, _fileName),
                       FileMode.Create, FileAccess.Write, FileShare.None, BUFFER_SIZE, true))
            {
                do
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    var bytesRead = contentStream.ReadAsync(buffer, 0, buffer.Length, cancellationToken).Result;

                    if (bytesRead == 0)
                    {
                        isMoreToRead = false;
                        TriggerProgressChanged(totalDownloadSize, totalBytesRead);
                    }
                    else
                    {
                        fileStream.WriteAsync(buffer, 0, bytesRead, cancellationToken).Wait();

                        totalBytesRead += bytesRead;
                        readCount++;

                        if (readCount % 100 == 0)
                            TriggerProgressChanged(totalDownloadSize, totalBytesRead);
                    }
                }
                while (isMoreToRead && !Canceled);
            }
        }

        private void TriggerProgressChanged(long? totalDownloadSize, long totalBytesRead)
        {
            // With no subscribers, the percentage is not computed.
            if (ProgressChanged == null)
                return;

            double? progressPercentage = null;
            if (totalDownloadSize.HasValue)
                progressPercentage = Math.Round((double)totalBytesRead / totalDownloadSize.Value * 100, 2);

            ProgressChanged(totalDownloadSize, totalBytesRead, progressPercentage, this);
        }

        private void TriggerDownloadStarted(string fileName)
        {
            // An empty name, which Path.GetFileName returns for a value ending in a separator, is
            // not reported.
            if (DownloadStarted == null || string.IsNullOrEmpty(fileName))
                return;

            DownloadStarted(fileName);
        }

        public void Dispose()
        {
            // Does nothing if no download was ever started.
            _httpClient?.Dispose();
        }
    }
}
