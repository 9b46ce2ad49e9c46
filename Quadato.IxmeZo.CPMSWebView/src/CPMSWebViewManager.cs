/*
 * Process-wide singleton that keeps the UI dispatcher set in AddInModule.OnInit. It also reads the
 * GUI language and the frontend URL for the web views.
 */
using System;
using System.Windows.Threading;
using Quadato.DorvaLix.Base;

namespace Quadato.IxmeZo.CPMSWebView
{
    class CPMSWebViewManager
    {
        private static readonly CPMSWebViewManager m_Instance = new CPMSWebViewManager();
        public static CPMSWebViewManager Instance { get { return m_Instance; } }
        /// <summary>
        /// Null until SetCurrentDispatcher runs; the callbacks skip their work while it is null.
        /// </summary>
        public Dispatcher? CurrentDispatcher { get; private set; }

        public void SetCurrentDispatcher(Dispatcher oDispatcher)
        {
            CurrentDispatcher = oDispatcher;
        }

        public string GetGuiLanguage()
        {
            // Turns a language such as "en_US" into the "en-US" form.
            return new Languages().GuiLanguage.GetString().Replace("_", "-");
        }

        public string GetCpmsFrontendUrl()
        {
            var cpmsFrontendUrl = string.Empty;

            try
            {
                var setting = new Settings();
                // An unreadable setting leaves the result empty, which the bar treats as nothing
                // to load.
                cpmsFrontendUrl = setting.GetStringSetting("USER.PartSelectionGui.CPMS.CpmsFrontendUrl", 0);
            }
            catch (Exception)
            {
                //swallowed, in case setting is broken
            }

            return cpmsFrontendUrl;
        }
    }
}
