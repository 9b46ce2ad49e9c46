/*
 * Static helpers shared by the HTTP code: JSON serialization that omits nulls, building an error
 * string from a failed response, finding the innermost exception message, and picking a free
 * loopback port.
 */
using IdentityModel;
using IdentityModel.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Net.Sockets;
using System.Net;
using Quadato.IdentityClient.Core.Common.Enum;
using static Quadato.IdentityClient.Core.Common.Constants.Constants;

namespace Quadato.IdentityClient.Common
{
    public class Utility
    {
        private class ServiceErrors
        {
            public string[] errors { get; set; }
        }

        /// <summary>
        /// Null members are omitted, so an object with A = 1 and B = null serializes to {"A":1}.
        /// </summary>
        public static string ConvertToJson<T>(T obj)
        {
            var settings = new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore
            };

            return JsonConvert.SerializeObject(obj, settings);
        }

        /// <summary>
        /// Returns empty for success statuses; otherwise "StatusCode=&lt;name&gt;.\n " followed by
        /// either the joined errors array or the raw body. Example: status 400 with body
        /// {"errors":["a","b"]} gives "StatusCode=BadRequest.\n Errors:  a b".
        /// </summary>
        public static async Task<string> CheckResponse(HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
            {
                return string.Empty;
            }
            var error = $"StatusCode={response.StatusCode}.\n ";

            var content = string.Empty;
            var strError = string.Empty;

            try
            {
                if (response.Content != null)
                {
                    content = await response.Content.ReadAsStringAsync();

                    #region To better handle Json structure Errors

                    try
                    {
                        content = content.Trim();
                        // Only a trimmed body that looks like a JSON object and contains the text
                        // "errors" is parsed; any failure inside is swallowed and the raw body is
                        // used instead.
                        if (content.StartsWith("{") && content.EndsWith("}"))
                        {
                            if (content.Contains("errors"))
                            {
                                try
                                {

                                    dynamic serviceResult = JsonConvert.DeserializeObject(content);

                                    if (serviceResult != null)
                                    {
                                        foreach (var item in serviceResult.errors)
                                        {
                                            if (item != null)
                                            {
                                                strError += " " + item.ToString();
                                            }
                                        }

                                        if (!string.IsNullOrWhiteSpace(strError))
                                        {
                                            strError = "Errors: " + strError;
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }

                        }
                    }
                    catch (Exception)
                    {
                    }

                    #endregion To better handle Json structure Errors

                }
            }
            catch (Exception)
            {
                
            }


            // If reading the body failed, content is still empty and the result is only the status
            // part.
            error += !string.IsNullOrWhiteSpace(strError) ? strError : content;

            return error;
        }

        /// <summary>
        /// Walks the InnerException chain to its deepest exception and returns that message; an
        /// exception without inner exceptions returns its own message, and null returns an empty
        /// string.
        /// </summary>
        public static string GetInnerExeptionMessage(Exception exc)
        {
            var strExc = string.Empty;
            if (exc != null)
            {
                var resultExc = exc;
                var innerExc = exc.InnerException;

                while (innerExc != null)
                {
                    resultExc = innerExc;
                    innerExc = resultExc.InnerException;
                }

                strExc = resultExc.Message;
            }
            return strExc;
        }

        /// <summary>
        /// Binding to port 0 lets the operating system choose a free loopback port; the listener is
        /// stopped before returning, so the port is only known to have been free at that moment.
        /// </summary>
        public static int GetRandomUnusedPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();

            var port = ((IPEndPoint)listener.LocalEndpoint).Port;

            listener.Stop();
            return port;
        }

    }
}
