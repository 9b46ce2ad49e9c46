/*
 * Constructing an instance publishes the given dispatcher through static properties, so readers
 * see the most recently constructed one.
 */
using System.Windows.Threading;

namespace Quadato.IxmeZo.EC
{
    internal class WebViewConfiguratorDispatcher
    {
        public WebViewConfiguratorDispatcher(Dispatcher dispatcher)
        {
            CurrentDispatcher = dispatcher;
            IsInitialized = true;
            }

        public static Dispatcher CurrentDispatcher { get; private set; }
        public static bool IsInitialized { get; set; }
    }
}
