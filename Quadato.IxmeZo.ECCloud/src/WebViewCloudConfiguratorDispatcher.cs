/*
 * Construction stores the given dispatcher in static properties and marks them initialized; each
 * new instance replaces the previous dispatcher.
 */
using System.Windows.Threading;

namespace Quadato.IxmeZo.ECCloud
{
    internal class WebViewCloudConfiguratorDispatcher
    {
        public WebViewCloudConfiguratorDispatcher(Dispatcher dispatcher)
        {
            CurrentDispatcher = dispatcher;
            IsInitialized = true;
        }

        public static Dispatcher CurrentDispatcher { get; private set; }

        public static bool IsInitialized { get; set; }
    }
}
