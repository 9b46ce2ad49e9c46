using System;
using Quadato.IdentityClient.Core;

namespace Quadato.IdentityClient
{
    public partial class App
    {
        /// <summary>
        /// Logs a failed start of the app; the caller goes on with the failure.
        /// </summary>
        private void ErrorStartingApp(string clientId, IdentityResponse response)
        {
            try
            {
                logger?.ErrorFormat("Starting the app failed. ClientId={0}, StatusCode={1}, Message={2}", clientId, response?.StatusCode, response?.Message);
            }
            catch (Exception) { }
        }
    }
}
