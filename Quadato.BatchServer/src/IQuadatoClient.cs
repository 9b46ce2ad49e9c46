/*
 * Defines the duplex callback the service uses to push job responses, server state and stop
 * requests. It also defines the client-side interface built on that callback, which manages the
 * connection, runs and cancels jobs, and has error hooks matching the signatures of WCF's
 * IErrorHandler members. The service proxy is handed in through setQuadatoBatchServiceProxy.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Quadato.BatchServer
{
  public interface IBatchServerCallBack
  {
    [OperationContract(IsOneWay = true)]
    void SendResponse(BSResponse response);
    [OperationContract(IsOneWay = true)]
    void SendQuadatoState(BSServerState eserverState);
    [OperationContract(IsOneWay = true)]
    void StopQuadatoServer();
  }

  public interface IQuadatoClient : IBatchServerCallBack
  {
    bool ClientConnected { get; }
    void setQuadatoBatchServiceProxy(IQuadatoBatchService pQuadatoBatchService);
    void SetShutdownQuadatoServerAfterExecutingOneJob(bool bShutdownQuadatoServerAfterExecutingOneJob);
    bool Connect();
    void Disconnect(bool bStandby);
    bool ExecuteJob(BSJob job, BSResponse jobResp);
    bool HandleError(Exception error);
    void ProvideFault(Exception error, MessageVersion ver, ref Message msg);
    bool CancelJob(BSResponse jobResp);
  }
}
