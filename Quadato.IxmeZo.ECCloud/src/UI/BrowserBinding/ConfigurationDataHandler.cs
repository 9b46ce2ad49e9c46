/*
 * Loads the stored configuration bytes for a project and returns them to the browser as base64, or
 * an empty string when none exist.
 */
using Eplan.ECBridge;
using System;
using System.Runtime.InteropServices;

namespace Quadato.IxmeZo.ECCloud.UI.BrowserBinding
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class ConfigurationDataHandler
    {
        public String Load(String projectName)
        {
            String result = "";

            var xEcTConfigurationRepository = new XEcTConfigurationRepository();
            byte[] cfgDataforProject = xEcTConfigurationRepository.GetConfigurationDataOrNull(projectName);

            if (cfgDataforProject != null)
            {
                result = Convert.ToBase64String(cfgDataforProject);   
            }
            return result;
        }
    }
}
