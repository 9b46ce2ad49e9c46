/*
 * Contract for the batch-server host: it exposes and updates the batch-server and server states,
 * reports a status snapshot and the job file server path, logs messages, and forwards job
 * responses to the batch server.
 */
using System;
using Quadato.BatchServer;
using System.Diagnostics;

namespace Quadato.BatchServer
{
  public interface IQuadatoBatchServer
  {
    BSBatchServerState BatchServerState { set; get; }
    BSServerState ServerState { set; get; }
    BSServerResponse ServerStateResponse { get; }
    String JobFileServerPath { get; }
    void CheckQueuesPlausibility();
    void QuadatoIsReady();
    void LogMessage(String strMsg);
    void ServerConnection(String batchServerMsg, String serverMsg, EventLogEntryType eventLogType = EventLogEntryType.Information);
    void SendResponseToBatchServer(BSResponse message, bool bActualizeCurrentResponse, bool bTransient);
  }
}
