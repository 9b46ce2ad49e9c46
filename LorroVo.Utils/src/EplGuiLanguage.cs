/*
 * Works out the host UI language once, in the constructor, and caches it for getGuiLanguage. The
 * constructor parses the host application's dotted version string. Versions above a threshold read
 * the language from the host's language API. Older versions map the user GUI language setting to
 * "de_DE" or "en_US".
 */
using System;
using System.Text;
using Quadato.DorvaLix.System;
using Quadato.DorvaLix.Base;

namespace LorroVo.Utils
{
    public class EplGuiLanguage
    {
        private String mGuiLanguage = "";

        public EplGuiLanguage()
        {
            bool execCommand = false;
            var ver = new EplApplication().Version;
            String[] verParts = ver.Split('.');
            if (verParts.Length > 3)
            {
                if (System.Convert.ToInt32(verParts[0]) > 1)
                {
                    execCommand = true;
                }
                else
                {
                    if (System.Convert.ToInt32(verParts[1]) > 9)
                    {
                        execCommand = true;
                    }
                    else
                    {
                        if (System.Convert.ToInt32(verParts[2]) > 5)
                        {
                            execCommand = true;
                        }
                    }
                }
            }

            if (!execCommand)
            {
                mGuiLanguage = getGuiLangBySetting();
            }
            else
            {
                mGuiLanguage = getGuiLangByCmd();
            }
        }

        private String getGuiLangBySetting()
        {
            string LangCode = "";
            var SettingsEP = new Settings();
            // Only the first two letters count: after lower-casing, anything starting with "de"
            // becomes "de_DE" and everything else "en_US". A setting shorter than two characters
            // makes Substring throw.
            String Lang = SettingsEP.GetStringSetting("USER.SYSTEM.GUI.LANGUAGE", 0).ToLower();

            if (Lang.Substring(0,2) == "de")
            {
                LangCode = "de_DE";
            }
            else
            {
                LangCode = "en_US";
            }

            return LangCode;
        }

        private String getGuiLangByCmd()
        {
            var LangsEP = new Languages();
            var GuiLangCode = LangsEP.GuiLanguage;

            // The host's string is returned as it comes, without mapping to "de_DE" or "en_US".
            String GuiLang = GuiLangCode.GetString();

            return GuiLang;
        }
        public String getGuiLanguage()
        {
            return this.mGuiLanguage;
        }
      
  
    }
}
