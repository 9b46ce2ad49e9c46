/*
 * Exposes the RPC provider as a named application action. The caller passes an action string,
 * which goes to a new RPC provider bound to the current thread's dispatcher. The provider's string
 * result is returned in the _result output parameter.
 */
using System.Windows.Threading;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.IxmeZo.EC;

namespace Quadato.IxmeZo.ECCloud
{
    internal class CallEcRpcProviderAction : IEplAction
    {
        #region Public

        public bool OnRegister(ref string name, ref int ordinal)
        {
            name = "CallEcRpcProviderAction";
            ordinal = 20;

            return true;
        }

        public bool Execute(ActionCallingContext oActionCallingContext)
        {
            string action = null;
            oActionCallingContext.GetParameter("action", ref action);

            var rpcProvider = new RpcProvider(Dispatcher.CurrentDispatcher);
            string result = rpcProvider.CallAction(action);

            // A null result makes the action report failure and leaves _result unset.
            if (result == null) return false;

            oActionCallingContext.AddParameter("_result", result);
            return true;
        }

        public void GetActionProperties(ref ActionProperties actionProperties)
        {
            var parameterProperties =  new ActionParameterProperties();
            parameterProperties.Set("action");
            actionProperties.AddParameter(parameterProperties);
        }

        #endregion
    }
}
