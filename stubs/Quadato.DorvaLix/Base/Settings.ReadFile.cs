// Host stand-in: more ways into the host's settings (parts 019, 028) (not the real platform).
using System.IO;

namespace Quadato.DorvaLix.Base
{
    public partial class Settings
    {
        public bool GetBoolSetting(string strName)
        {
            return GetBoolSetting(strName, 0);
        }

        public void AddBoolSetting(string strName, bool[] defaults)
        {
            AddBoolSetting(strName, defaults, ISettings.CreationFlag.Insert);
        }

        /// <summary>Reads settings from a file in the stand-in's format (name TAB index TAB value) into the settings.</summary>
        public void ReadSettings(string strFile)
        {
            foreach (string line in File.ReadAllLines(strFile))
            {
                string[] parts = line.Split('\t');
                if (parts.Length >= 3)
                    SetStringSetting(parts[0], Unescape(parts[2]), int.Parse(parts[1]));
            }
        }
    }
}
