/*
 * Client-local exception that derives from WCF's CommunicationException, so handlers catching the
 * WCF type also catch it.
 */
using System.ServiceModel;

namespace Quadato.DorvaLix.RemoteClient
{

    internal class CommunicationException : System.ServiceModel.CommunicationException
    {
        public CommunicationException()
        {
        }
        public CommunicationException(string strException) : base(strException)
        {
        }
    }

}
