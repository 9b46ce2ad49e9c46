using System.Messaging;

namespace Quadato.BatchServer.Client
{
    /// <summary>
    /// Client endpoint notification interface.
    /// </summary>
    public interface IClientReceiver
    {
        /// <summary>
        /// Job response notification callback function.
        /// </summary>
        void ReceiveResponse(BSResponse response);

        /// <summary>
        /// Server response notification callback function.
        /// </summary>
        void ReceiveServerResponse(BSServerResponse response);
    }// IClientReceiver
}
