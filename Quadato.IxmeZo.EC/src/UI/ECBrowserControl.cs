using Quadato.EC.Contracts.Common;
using Quadato.ObsaDex.WebView2WebControl;

namespace Quadato.IxmeZo.EC.UI
{
    /// <summary>
    /// Browser control for all web-based UI in the Eplan.IxmeZo.EC solution.
    /// </summary>
    public class ECBrowserControl : EplWebView2WebControl
    {
        public override string GetAdditionalBrowserArguments()
        {
            string additionalBrowserArguments = "--allow-file-access-from-files";
            return additionalBrowserArguments;
        }

        /// <summary>
        /// Gets the user data subpath, that is appended to the default path constructed by the browser.
        /// </summary>
        /// <returns>The subpath to append.</returns>
        public override string GetUserDataSubpath()
        {
            return "Cogineer";
        }
    }
}
