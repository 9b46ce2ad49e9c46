// Host stand-in: path variables "$(NAME)" and the GUI language (not the real platform).
using System.Text.RegularExpressions;

namespace Quadato.DorvaLix.Base
{
    public partial class PathMap
    {
        /// <summary>Replaces each $(NAME) by the setting "USER.PATHMAP.NAME", else by the environment variable NAME.</summary>
        public static string SubstitutePath(string strPath)
        {
            if (strPath == null)
                return null;
            return Regex.Replace(strPath, @"\$\(([^)]+)\)", m =>
            {
                string name = m.Groups[1].Value;
                var settings = new Settings();
                if (settings.ExistSetting("USER.PATHMAP." + name))
                    return settings.GetStringSetting("USER.PATHMAP." + name, 0);
                return global::System.Environment.GetEnvironmentVariable(name) ?? m.Value;
            });
        }
    }

    public partial class ISOCode
    {
        public ISOCode(string strCode)
        {
            Code = strCode;
        }

        public string Code { get; private set; }

        public string GetString()
        {
            return Code;
        }
    }

    /// <summary>The host's languages; the GUI language comes from the setting USER.SYSTEM.GUI.LANGUAGE (default en_US).</summary>
    public partial class Languages
    {
        public ISOCode GuiLanguage
        {
            get
            {
                string lang = new Settings().GetStringSetting("USER.SYSTEM.GUI.LANGUAGE", 0);
                return new ISOCode(string.IsNullOrEmpty(lang) ? "en_US" : lang);
            }
        }
    }
}
