/*
 * Receives server responses on the duplex callback channel and forwards each one to the owning
 * client's ResponseArrivedFromQuadatoServer delegate. The same object is also an endpoint behavior
 * that adds itself as an error handler to the callback dispatcher. Any error on that dispatcher
 * then disconnects the client. Reentrant mode with UseSynchronizationContext off lets callbacks
 * run on WCF threads rather than being marshalled to a UI context.
 */
using Quadato.DorvaLix.Remoting;
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.PeerResolvers;

namespace Quadato.DorvaLix.RemoteClient
{
    [System.ServiceModel.CallbackBehavior(
    ConcurrencyMode = System.ServiceModel.ConcurrencyMode.Reentrant,
    UseSynchronizationContext = false,
    IncludeExceptionDetailInFaults = true)]
    internal class EplClientCallBack : IQuadatoRemotingCallBack,
                                       IEndpointBehavior,
                                       IErrorHandler
    {
        /// <summary>
        /// If this is null, HandleError and SendResponseToClient do nothing.
        /// </summary>
        private QuadatoRemoteClient m_pQuadatoRemoteClient = null;
        public EplClientCallBack(QuadatoRemoteClient pClient)
        {
            m_pQuadatoRemoteClient = pClient;
        }

        public bool HandleError(Exception error)
        {
            if (m_pQuadatoRemoteClient != null)
            {
                m_pQuadatoRemoteClient.DisconnectInternal(false);
            }
            // Returning true tells WCF the error is handled, after the client has been
            // disconnected.
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion ver, ref Message msg)
        {
            // from IErrorHandler-Interface
        }

        void IEndpointBehavior.ApplyClientBehavior(ServiceEndpoint serviceendpoint, ClientRuntime clientruntime)
        {
            // This is the only behavior hook here that does anything.
            clientruntime.CallbackDispatchRuntime.ChannelDispatcher.ErrorHandlers.Add(this);
        }

        void IEndpointBehavior.Validate(ServiceEndpoint endpoint)
        {
        }

        void IEndpointBehavior.AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        void IEndpointBehavior.ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void SendResponseToClient(QuadatoResponse response)
        {
            // If no handler is subscribed, the response is silently dropped.
            if (m_pQuadatoRemoteClient != null && m_pQuadatoRemoteClient.ResponseArrivedFromQuadatoServer != null)
            {
                m_pQuadatoRemoteClient.ResponseArrivedFromQuadatoServer(response);
            }
        }
    }
}
