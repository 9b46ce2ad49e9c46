/*
 * Runs a host command line ("ActionName /name:value ...") as the main thread hands it over.
 */
using Quadato.DorvaLix.ApplicationFramework;

namespace Quadato.IxmeZo.ECCloud.UI.BrowserBinding
{
    public partial class ProjectProviderHandler
    {
        private static object callActionInMainThreadSync(object commandLine)
        {
            return new CommandLineInterpreter().Execute((string)commandLine);
        }
    }
}
