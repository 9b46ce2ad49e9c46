using System;
using System.Globalization;
using Quadato.ObsaDex.WebControlRes;
using Quadato.DorvaLix.Base;
using Quadato.Net;

namespace Quadato.ObsaDex.WebView2WebControl.Helper
{
    /// <summary>
    /// Represents a helper class for web controls.
    /// </summary>
    public class WebControlHelper
    {
        /// <summary>
        /// Created on first read without locking and then kept, so a later change of the GUI
        /// language does not affect it.
        /// </summary>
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
        /// Gets current gui Culture.
        /// </summary>
        internal static CultureInfo GetGuiCulture()
        {
            // Turns a name such as "de_DE" into the culture name "de-DE"; a name that CultureInfo
            // does not know throws.
            return new CultureInfo(new Languages().GuiLanguage.GetString().Replace("_", "-"));
        }

        /// <summary>
        /// Wrapper for BaseException.FixMessage.
        /// </summary>
        internal static void FixMessage(string strMessage, MessageLevel eLevel)
        {
            var dispatcher = EMainThreadDispatcher.GetMainThreadDispatcher();
            // Invoke waits until the message has been handled; without a main thread dispatcher
            // the message is dropped.
            dispatcher?.Invoke(new Action(() => new BaseException(strMessage, eLevel).FixMessage()));
        }
    }
}
