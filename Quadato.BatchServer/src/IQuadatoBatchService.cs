/*
 * WCF duplex service contract that a client calls to connect, submit and cancel jobs, query status
 * and version, pass the job file server path, and shut the server down. Replies come back through
 * IBatchServerCallBack. One-way operations send no reply to the caller.
 */
using System;
using System.ServiceModel;

namespace Quadato.BatchServer
{
  [ServiceContract(CallbackContract = typeof(IBatchServerCallBack))]
  public interface IQuadatoBatchService
  {
    [OperationContract()]
    Boolean Connect();
    [OperationContract(IsOneWay = true)]
    void SendJob(BSJob job);
    [OperationContract()]
    BSServerState GetStatus();
    [OperationContract()]
    String GetVersion();
    [OperationContract(IsOneWay = true)]
    void CancelJob();
    [OperationContract(IsOneWay = true)]
    void ServerShutdown();
    [OperationContract(IsOneWay = true)]
    void SendJobFileServerPath(String strJobFileServerPath);
    [OperationContract(IsOneWay = true)]
    void Ping();
  }
}
