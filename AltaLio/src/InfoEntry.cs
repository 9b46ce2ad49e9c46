/*
 * A data-contract record that pairs an error code with its argument strings and a message type. By
 * default it has no argument list and the type ERROR.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AltaLio
{

    [DataContract]
    public class InfoEntry
    {
        [DataMember]
        public APIError m_code;
        [DataMember]
        public List<string> m_listStrings = null;
        [DataMember]
        public MessageType m_messageType = MessageType.ERROR;
    }
}
