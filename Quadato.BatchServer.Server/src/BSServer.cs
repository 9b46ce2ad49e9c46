/*
 * Gives the rest of the server one fixed access point to the batch service by forwarding each call
 * to the current BSService.Instance. It works only after a BSService has been constructed; before
 * that, BSService.Instance is null.
 */
namespace Quadato.BatchServer.Server
{
    public class BSServer
    {
        private static readonly BSServer m_Instance = new BSServer();

        public static BSServer Instance
        {
            get { return m_Instance; }
        }

        private BSServer()
        {
        }

        /// <summary>
        /// The receiver is stored in the service and replaces any earlier one. Incoming client
        /// calls are passed to it.
        /// </summary>
        public void RegisterServerReceiver(IServerReceiver receiver)
        {
            BSService.Instance.RegisterServerReceiver(receiver);
        }

        public void UnRegisterServerReceiver(IServerReceiver receiver)
        {
            BSService.Instance.UnRegisterServerReceiver(receiver);
        }

        public void SendResponse(BSResponse response)
        {
            BSService.Instance.SendResponse(response);
        }

        public void SendQuadatoServerState(BSServerState serverState)
        {
            BSService.Instance.SendQuadatoServerState(serverState);
        }
    }
}
