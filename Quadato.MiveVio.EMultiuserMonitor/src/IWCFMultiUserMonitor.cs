/*
 * Defines a duplex WCF contract: clients call the service operations, and the service calls back
 * through the second interface on the same channel. Every operation in both interfaces is one-way,
 * so calls return without waiting and carry no results or faults back; any reply must travel as a
 * separate call in the other direction. QuadatoSystemInfo is the only structured payload.
 */
using System.ServiceModel;

namespace Quadato.MiveVio.EMultiuserMonitor
{
    [ServiceContract(CallbackContract = typeof(IWCFMultiUserMonitorCallback))]
    public interface IWCFMultiUserMonitor
    {
        [OperationContract(IsOneWay = true)]
        void connectPassiveClient();

        [OperationContract(IsOneWay = true)]
        void disconnectPassiveClient();

        [OperationContract(IsOneWay = true)]
        void connectClient();

        [OperationContract(IsOneWay = true)]
        void disconnectClient();

        [OperationContract(IsOneWay = true)]
        void sendToServer(QuadatoSystemInfo info);

        [OperationContract(IsOneWay = true)]
        void startReceive();

        [OperationContract(IsOneWay = true)]
        void stopReceive();

        [OperationContract(IsOneWay = true)]
        void ping();

        [OperationContract(IsOneWay = true)]
        void logMessage(string strMessage);
    }

    public interface IWCFMultiUserMonitorCallback
    {
        [OperationContract(IsOneWay = true)]
        void disconnectServer();

        [OperationContract(IsOneWay = true)]
        void disconnectClient(QuadatoSystemInfo sysInfo);

        [OperationContract(IsOneWay = true)]
        void sendToClient(QuadatoSystemInfo info);

        [OperationContract(IsOneWay = true)]
        void getClientStatus();

        [OperationContract(IsOneWay = true)]
        void checkClientStatus();
    }
}
