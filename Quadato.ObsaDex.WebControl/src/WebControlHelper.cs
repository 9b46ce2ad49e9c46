using System;
using System.Globalization;
using System.Diagnostics;
using Quadato.ObsaDex.WebControlRes;

using Quadato.DorvaLix.Base;
using Quadato.Net;

namespace Quadato.ObsaDex.WebControl
{
    /// <summary>
    /// Represents a helper class for web controls.
    /// </summary>
    public class WebControlHelper
    {
        private static Resources m_Resources;
        public static Resources Resources
        {
            get
            {
                if (m_Resources == null)
                {
                    m_Resources = new Resources(GetGuiCulture());
                }

                return m_Resources;
            }
        }

        /// <summary>
        /// Gets current gui Language.
        /// </summary>
        /// <returns>Language in the form XX-XX.</returns>
        internal static string GetGuiLanguage()
        {
            Languages objLanguages = new Languages();
            string strLang = objLanguages.GuiLanguage.GetString().Replace("_", "-");
            return strLang;
        }

        /// <summary>
        /// Gets current gui Culture.
        /// </summary>
        /// <returns>Language in the form XX-XX.</returns>
        internal static CultureInfo GetGuiCulture()
        {
            string strLanguage = GetGuiLanguage();
            return new CultureInfo(strLanguage);
        }

        /// <summary>
        /// Wrapper for BaseException.FixMessage.
        /// </summary>
        /// <param name="strMessage">Message to be displayed.</param>
        /// <param name="eLevel">Level of the message.</param>
        internal static void FixMessage(string strMessage, MessageLevel eLevel)
        {
            var dispatcher = EMainThreadDispatcher.GetMainThreadDispatcher();
            dispatcher?.Invoke(new Action(() => new BaseException(strMessage, eLevel).FixMessage()));
        }

        /// <summary>
        /// Opens a page in the default browser.
        /// </summary>
        /// <param name="strUrl">Url of the website. It can be absolute or relative.</param>
        internal static void OpenPageInDefaultBrowser(string strUrl)
        {
            try
            {
                Process.Start(strUrl);
            }
            catch (Exception e)
            {
                WebControlHelper.FixMessage(String.Format(Resources.CannotOpenPageInNewTab, e.Message), MessageLevel.mlError);
            }
        }
    }
}
