/*
 * Process-wide singleton that holds the dispatcher recorded at add-in initialization and reports
 * the host GUI language in hyphenated form.
 */
using System;
using System.Windows.Threading;
using Quadato.DorvaLix.Base;
using Quadato.IxmeZo.CloudSolutionsWrapper.Utilities;

namespace Quadato.IxmeZo.EManage
{
    internal class EManageWebViewManager
    {
        private static readonly EManageWebViewManager m_Instance = new EManageWebViewManager();
        public static EManageWebViewManager Instance { get { return m_Instance; } }
        public Dispatcher CurrentDispatcher { get; private set; }

        public void SetCurrentDispatcher(Dispatcher oDispatcher)
        {
            this.CurrentDispatcher = oDispatcher;
        }

        public string GetGuiLanguage()
        {
            var languages = new Languages();
            // Underscores become hyphens, for example "en_US" becomes "en-US".
            return languages.GuiLanguage.GetString().Replace("_", "-");
        }
    }
}
