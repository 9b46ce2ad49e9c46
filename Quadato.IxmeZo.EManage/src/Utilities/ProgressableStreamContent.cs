/*
 * Wraps another HttpContent so an upload can report how far it has got. The inner body is read
 * fully into memory, then written to the request stream in 8192-byte slices, with a cancellation
 * check before each slice and a progress percentage after it. The inner headers are copied in the
 * constructor, the inner declared length becomes this content's length, and disposing this object
 * also disposes the inner content.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Quadato.IxmeZo.EManage.Utilities
{
    /// <summary>
    /// Sends the inner content with its headers, reports the percentage sent and stops on cancellation
    /// </summary>
    public class ProgressableStreamContent : HttpContent
    {
        private const int BUFFER_SIZE = 8192;
        private readonly HttpContent content;
        private readonly Action<double> onProgress;
        private readonly CancellationToken cancellationToken;

        public ProgressableStreamContent(HttpContent content, Action<double> onProgress, CancellationToken cancellationToken)
        {
            this.content = content;
            this.onProgress = onProgress;
            this.cancellationToken = cancellationToken;

            foreach (var header in content.Headers)
            {
                Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
        }

        protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
        {
            var buffer = new byte[BUFFER_SIZE];
            var data = await content.ReadAsByteArrayAsync();
            long sent = 0;

            // Zero is reported before any bytes are written; for an empty inner body the loop
            // never runs, so no other value follows it.
            onProgress?.Invoke(0);
            while (sent < data.Length)
            {
                cancellationToken.ThrowIfCancellationRequested();

                // The last slice shrinks to what is left, so the write never reads past the end of
                // the array.
                var length = (int)Math.Min(BUFFER_SIZE, data.Length - sent);
                await stream.WriteAsync(data, (int)sent, length, cancellationToken);
                sent += length;

                // For 20000 bytes the slices are 8192, 8192 and 3616, reporting 40.96, 81.92 and
                // 100.
                onProgress?.Invoke(100.0 * sent / data.Length);
            }
        }

        protected override bool TryComputeLength(out long length)
        {
            // When the inner headers carry no ContentLength, -1 makes this return false and the
            // length is treated as unknown.
            length = content.Headers.ContentLength ?? -1;
            return length >= 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The wrapper owns the inner content, so callers must not dispose it separately.
                content.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
