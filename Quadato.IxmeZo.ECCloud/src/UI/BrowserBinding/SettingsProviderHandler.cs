/*
 * Reads a named setting by sending "GetSetting name" to the registered RPC provider; returns an
 * empty string without one.
 */
using Quadato.EC.Contracts.Common;
using System;
using System.Runtime.InteropServices;

namespace Quadato.IxmeZo.ECCloud.UI.BrowserBinding
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class SettingsProviderHandler
    {
        public String GetSetting(String name)
        {
            String result = "";
            IRpcProvider rpcProvider = InstanceRegistry.GetImplementationOrNull<IRpcProvider>();
            if(rpcProvider!=null)
            {
                result = rpcProvider.CallAction("GetSetting " + name);
            }

            return result;
        }
    }
}
