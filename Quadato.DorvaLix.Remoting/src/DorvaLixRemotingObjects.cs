namespace Quadato.DorvaLix.Remoting
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.ServiceModel;

    /// <summary>
    /// Provides methods for service managment: just use in the clients
    /// </summary>

    [ServiceContract(CallbackContract = typeof(Quadato.DorvaLix.Remoting.IQuadatoRemotingCallBack))]
    public interface IQuadatoRemoting
    {
        /// <summary>
        /// Execute action
        /// </summary>
        /// <param name="strAction"></param>
        /// <param name="oContext"></param>
        /// <returns></returns>
        [OperationContract]
        bool ExecuteAction(string strAction, ref CallingContext oContext);

        /// <summary>
        /// Execute action
        /// </summary>
        /// <param name="strAction">Action Name</param>
        /// <param name="oContext">Calling Context</param>
        [OperationContract(IsOneWay = true)]
        void ExecuteActionAsynch(string strAction, CallingContext oContext);

        /// <summary>
        /// Select objects
        /// </summary>
        /// <param name="strFullProjectName"></param>
        /// <param name="objectIds"></param>
        /// <param name="bDeselectAll"></param>
        /// <returns></returns>
        [OperationContract]
        QuadatoResponse SelectObjects(string strFullProjectName, StringCollection objectIds, bool bDeselectAll);

        /// <summary>
        /// Select objects
        /// </summary>
        /// <param name="strFullProjectName">Full project name with path</param>
        /// <param name="objectIds">StringCollection which contains object Ids</param>
        /// <param name="bDeselectAll">deselect all objects</param>
        [OperationContract(IsOneWay = true)]
        void SelectObjectsAsynch(string strFullProjectName, StringCollection objectIds, bool bDeselectAll);

        /// <summary>
        /// Lock Unlock all objects
        /// </summary>
        /// <param name="strFullProjectName"></param>
        /// <param name="bLock"></param>
        /// <returns></returns>
        [OperationContract]
        QuadatoResponse LockUnlockAllObjects(string strFullProjectName, bool bLock);

        /// <summary>
        /// Lock Unlock all objects
        /// </summary>
        /// <param name="strFullProjectName">Full project name with path</param>
        /// <param name="bLock">true, lock, false unlock</param>
        [OperationContract(IsOneWay = true)]
        void LockUnlockAllObjectsAsynch(string strFullProjectName, bool bLock);

        /// <summary>
        /// Connect client
        /// </summary>
        [OperationContract()]
        void Connect();


        /// <summary>
        /// Disconnect client
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Disconnect();

        [OperationContract(IsOneWay = true)]
        void Ping();

        /// <summary>
        /// Disable or enable sychronization class
        /// </summary>
        /// <remarks>Default synchornization is enabled</remarks>
        /// <param name="bDisable">disable or enable</param>
        [OperationContract(IsOneWay = true)]
        void DisableSynchronizingCalls(bool bDisable);
    }

    /// <summary>
    /// Callback contract of the service
    /// This needs to be implemented from the client
    /// </summary>
    public interface IQuadatoRemotingCallBack
    {
        /// <summary>
        /// Callback to send response to client
        /// </summary>
        /// <param name="response">Response</param>
        [OperationContract(IsOneWay = true)]
        void SendResponseToClient(QuadatoResponse response);
    }

    /// <summary>
    /// Calling context object
    /// </summary>
    [DataContract]
    [KnownType(typeof(QuadatoResponse))]
    public class CallingContext
    {
        /// <summary>
        /// Setup object
        /// </summary>
        public CallingContext()
        {
            // Setup dictionary
            this.Parameters = new Dictionary<string, object>();

            this.Clear();
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~CallingContext()
        {
            this.Clear();
        }

        /// <summary>
        /// Circumvent Data Member Access Problems
        /// DataContract object property setting
        /// </summary>
        /// <param name="strName">name of parmeter in "low-case"</param>
        /// <param name="oValue">value for parameter</param>
        public void Set(string strName, object oValue)
        {

            // Check
            if (!(string.IsNullOrEmpty(strName)))
            {
                // Convert to lower case
                strName = strName.ToLowerInvariant();

                // Find parameter
                if (this.Parameters.ContainsKey(strName))
                {
                    this.Parameters[strName] = oValue;
                }
                else
                {
                    this.Parameters.Add(strName, oValue);
                }
            }
        }

        /// <summary>
        /// Circumvent Data Member Access Problems
        /// DataContract object property setting
        /// </summary>
        /// <param name="strName">name of parmeter in "low-case"</param>
        /// <param name="oValue">value for parameter</param>
        public bool Get(string strName, out object oValue)
        {

            // Check
            if (!(string.IsNullOrEmpty(strName)))
            {
                // Convert to lower case
                strName = strName.ToLowerInvariant();

                // Find parameter
                return this.Parameters.TryGetValue(strName, out oValue);
            }

            // Set
            oValue = null;

            // Return 
            return false;
        }

        /// <summary>
        /// Circumvent Data Member Access Problems
        /// DataContract object property remove
        /// </summary>
        /// <param name="strName">name of parmeter in "low-case"</param>
        public void Remove(string strName)
        {
            // Check
            if (!(string.IsNullOrEmpty(strName)))
            {
                // Convert to lower case
                strName = strName.ToLowerInvariant();

                // Find parameter
                if (this.Parameters.ContainsKey(strName))
                {
                    this.Parameters.Remove(strName);
                }
            }
        }


        /// <summary>
        /// Clear context
        /// </summary>
        public void Clear()
        {
            // Check
            if (this.Parameters != null)
            {
                this.Parameters.Clear();
            }

            this.Message = "";
            this.Succeed = false; ;
        }

        /// <summary>
        /// Gets or sets calling parameters
        /// </summary>
        [DataMember]
        public Dictionary<string, object> Parameters
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the message
        /// </summary>
        [DataMember]
        public string Message
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets succeed flag
        /// </summary>
        [DataMember]
        public bool Succeed
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Response object
    /// </summary>
    [DataContract]
    public class QuadatoResponse : CallingContext
    {
        /// <summary>
        /// Setup object
        /// </summary>
        public QuadatoResponse()
        {
        }
        /// <summary>
        /// Setup object
        /// </summary>
        public QuadatoResponse(CallingContext context)
        {
            this.Parameters = new Dictionary<string, object>(context.Parameters);
            this.Message = context.Message;
            this.Succeed = context.Succeed;
        }

        /// <summary>
        /// For asynchon calls the client need this flag to test completation of call
        /// task
        /// </summary>
        [DataMember]
        public bool AsyncCallCompleted
        {
            get;
            set;
        }
    }
}
