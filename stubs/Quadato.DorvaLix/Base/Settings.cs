// Host stand-in: the host's settings, kept in a plain text file (not the real platform).
// The file is named by the environment variable QUADATO_SETTINGS, else "settings.txt" beside the program.
// One line a value: name TAB index TAB value (backslash, tab and newline escaped).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Quadato.DorvaLix.Base
{
    public partial interface ISettings
    {
        public enum CreationFlag { Insert = 1, Overwrite = 2 }
    }

    public partial class Settings : ISettings
    {
        public enum StorageType { eST_USER = 1, eST_STATION = 2, eST_COMPANY = 3 }

        private static readonly object s_lock = new object();

        public static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("QUADATO_SETTINGS");
                return string.IsNullOrEmpty(path) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.txt") : path;
            }
        }

        private static Dictionary<string, List<string>> Load()
        {
            var values = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(FilePath))
                return values;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] parts = line.Split('\t');
                if (parts.Length < 3)
                    continue;
                List<string> list;
                if (!values.TryGetValue(parts[0], out list))
                    values[parts[0]] = list = new List<string>();
                int index = int.Parse(parts[1]);
                while (list.Count <= index) list.Add("");
                list[index] = Unescape(parts[2]);
            }
            return values;
        }

        private static void Save(Dictionary<string, List<string>> values)
        {
            var lines = new List<string>();
            foreach (var pair in values)
                for (int i = 0; i < pair.Value.Count; i++)
                    lines.Add(pair.Key + "\t" + i + "\t" + Escape(pair.Value[i]));
            string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            Directory.CreateDirectory(dir);
            File.WriteAllLines(FilePath, lines);
        }

        private static string Escape(string s)
        {
            return (s ?? "").Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        private static string Unescape(string s)
        {
            var sb = new global::System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'r' ? '\r' : c == 'n' ? '\n' : c);
                }
                else
                    sb.Append(s[i]);
            }
            return sb.ToString();
        }

        private static void Change(Action<Dictionary<string, List<string>>> change)
        {
            lock (s_lock)
            {
                var values = Load();
                change(values);
                Save(values);
            }
        }

        public bool ExistSetting(string strName)
        {
            lock (s_lock)
                return Load().ContainsKey(strName);
        }

        public int GetCountOfValues(string strName)
        {
            lock (s_lock)
            {
                List<string> list;
                return Load().TryGetValue(strName, out list) ? list.Count : 0;
            }
        }

        public string GetStringSetting(string strName, int nIndex)
        {
            lock (s_lock)
            {
                List<string> list;
                return Load().TryGetValue(strName, out list) && nIndex < list.Count ? list[nIndex] : "";
            }
        }

        public string GetStringSetting(string strName)
        {
            return GetStringSetting(strName, 0);
        }

        public string GetStringSetting(string strName, StorageType storage)
        {
            return GetStringSetting(strName, 0);
        }

        public void SetStringSetting(string strName, string strValue, int nIndex)
        {
            Change(values =>
            {
                List<string> list;
                if (!values.TryGetValue(strName, out list))
                    values[strName] = list = new List<string>();
                while (list.Count <= nIndex) list.Add("");
                list[nIndex] = strValue ?? "";
            });
        }

        public void SetStringSetting(string strName, string strValue)
        {
            SetStringSetting(strName, strValue, 0);
        }

        public void SetStringSetting(string strName, string strValue, StorageType storage)
        {
            SetStringSetting(strName, strValue, 0);
        }

        public bool GetBoolSetting(string strName, int nIndex)
        {
            string value = GetStringSetting(strName, nIndex);
            return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }

        public void SetBoolSetting(string strName, bool bValue, int nIndex)
        {
            SetStringSetting(strName, bValue ? "true" : "false", nIndex);
        }

        public void SetBoolSetting(string strName, bool bValue, StorageType storage)
        {
            SetBoolSetting(strName, bValue, 0);
        }

        public int GetNumericSetting(string strName, int nIndex)
        {
            int value;
            return int.TryParse(GetStringSetting(strName, nIndex), out value) ? value : 0;
        }

        /// <summary>Adds a setting with its default values unless it exists already.</summary>
        public void AddStringSetting(string strName, string[] defaults, string[] allowed, ISettings.CreationFlag flag)
        {
            Change(values =>
            {
                if (!values.ContainsKey(strName))
                    values[strName] = new List<string>(defaults ?? new string[0]);
            });
        }

        public void AddStringSetting(string strName, string[] defaults, string[] allowed)
        {
            AddStringSetting(strName, defaults, allowed, ISettings.CreationFlag.Insert);
        }

        public void AddStringSetting(string strName)
        {
            AddStringSetting(strName, new[] { "" }, new string[0], ISettings.CreationFlag.Insert);
        }

        public void AddBoolSetting(string strName, bool[] defaults, ISettings.CreationFlag flag)
        {
            AddStringSetting(strName, (defaults ?? new bool[0]).Select(b => b ? "true" : "false").ToArray(), new string[0], flag);
        }

        public void RemoveAllIndexedSetting(string strName)
        {
            Change(values => { if (values.ContainsKey(strName)) values[strName] = new List<string>(); });
        }
    }

}
