/*
 * Generation from the extracted instruction file, through the configurator's generator on the
 * dispatcher of the cloud configurator (none: the calling thread). A failed generation throws
 * with the generator's message.
 */
using Quadato.IxmeZo.EC.Generator;

namespace Quadato.IxmeZo.ECCloud
{
    public partial class EdzHandler
    {
        private static void CallGeneration(string instructionFile)
        {
            new EvriLia(WebViewCloudConfiguratorDispatcher.CurrentDispatcher).Generate(instructionFile, true);
        }
    }
}
