/*
 * Fetches one part's EDZ data over HTTP with a bearer token and writes it to a uniquely named file
 * in the temp folder, returning the path, or an empty string on any failure.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using Quadato.DorvaLix.Base;

namespace Quadato.IxmeZo.CPMSWebView
{
    partial class CPMSPartService
    {
        /// <summary>Downloads the part's EDZ from the backend the page names ("parts/&lt;guid&gt;/edz", with the page's token)
        /// to a temporary file; "" when that fails.</summary>
        string GetPartFromCPMS(string guid, string accessToken, string backendUrl)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                    // A trailing '/' on backendUrl is trimmed so the path gets one slash, and the
                    // guid is escaped so it stays one path segment; .Result blocks until the
                    // answer arrives.
                    HttpResponseMessage response = client.GetAsync(backendUrl.TrimEnd('/') + "/parts/" + Uri.EscapeDataString(guid) + "/edz").Result;
                    response.EnsureSuccessStatusCode();
                    string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".edz");
                    File.WriteAllBytes(file, response.Content.ReadAsByteArrayAsync().Result);
                    return file;
                }
            }
            catch (Exception e)
            {
                // A non-success status thrown by EnsureSuccessStatusCode ends up here too; the
                // innermost exception's message is reported.
                new BaseException("getPartFromCPMS failed: '" + e.GetBaseException().Message + "'", MessageLevel.Error).FixMessage();
                return string.Empty;
            }
        }
    }
}
