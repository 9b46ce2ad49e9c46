// Host stand-in (not the real platform): a node of the host's settings tree, the debug assertion, the dialog context
// and the proxy settings. Setting names are dotted paths;
// a node "A.B" holds the settings "A.B.x" and the child nodes "A.B.c" of the settings "A.B.c.…".
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Quadato.DorvaLix.Base
{
    public partial class Settings
    {
        internal static List<string> GetAllNames()
        {
            lock (s_lock)
                return Load().Keys.ToList();
        }

        internal static void RemoveAll(Func<string, bool> match)
        {
            Change(values => { foreach (string name in values.Keys.Where(match).ToList()) values.Remove(name); });
        }
    }

    public partial class SettingNode
    {
        private readonly string m_path;

        public SettingNode(string strNodePath)
        {
            m_path = strNodePath ?? "";
        }

        public string GetNodePath()
        {
            return m_path;
        }

        /// <summary>The names below this node, one dot-separated segment deep; with settings: the leaves, else the nodes.</summary>
        private List<string> Children(bool bSettings)
        {
            string prefix = m_path + ".";
            return Settings.GetAllNames()
                .Where(n => n.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                .Select(n => n.Substring(prefix.Length))
                .Where(rest => rest.Contains('.') != bSettings)
                .Select(rest => bSettings ? rest : rest.Substring(0, rest.IndexOf('.')))
                .Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }

        public void GetListOfAllSettings(ref StringCollection names, bool bFullName)
        {
            foreach (string name in Children(true))
                names.Add(bFullName ? m_path + "." + name : name);
        }

        public void GetListOfNodes(ref StringCollection names, bool bFullName)
        {
            foreach (string name in Children(false))
                names.Add(bFullName ? m_path + "." + name : name);
        }

        public int GetCountOfNodes()
        {
            return Children(false).Count;
        }

        public string GetStringSetting(string strName, int nIndex)
        {
            return new Settings().GetStringSetting(m_path + "." + strName, nIndex);
        }

        public bool GetBoolSetting(string strName, int nIndex)
        {
            return new Settings().GetBoolSetting(m_path + "." + strName, nIndex);
        }

        /// <summary>Removes every setting below this node.</summary>
        public void ResetNode()
        {
            string prefix = m_path + ".";
            Settings.RemoveAll(n => n.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>The host's debug assertion; a failed one is written to the console.</summary>
    public partial class EplAssert
    {
        public void Assert(bool bCondition, string strMessage)
        {
            if (!bCondition)
                Console.WriteLine("[Assert] " + strMessage);
        }
    }

    /// <summary>The named string parameters the host hands a dialog (its "DialogName" among them).</summary>
    public partial class Context : Quadato.DorvaLix.ApplicationFramework.ActionCallingContext, IDisposable
    {
        public void Dispose()
        {
        }
    }

    /// <summary>The host's proxy settings.</summary>
    public partial class EProxyInfo
    {
        public bool Active;
        public bool UseSystemProxy;
        public string ProxyAddress = "";
        public int ProxyPort;
        public string ProxyScriptAddress = "";
        public string Domain = "";
        public string User = "";
        public string Password = "";
    }

    public partial class EProxyService
    {
        /// <summary>The proxy settings the data-portal add-in's proxy dialog writes (USER.QuariLio.EData.PROXY.*): OPTION 0 no proxy,
        /// 1 a proxy, 2 the system's proxy; OPTIONSCRIPT 1: by the script SCRIPTADDRESS; PASSWORD protected for the user
        /// (UTF-16, its setting name as entropy, Base64).</summary>
        public static EProxyInfo getProxySettings()
        {
            var node = new SettingNode("USER.QuariLio.EData.PROXY");
            string option = node.GetStringSetting("OPTION", 0), password = node.GetStringSetting("PASSWORD", 0);
            int port;
            return new EProxyInfo
            {
                Active = option == "1" || option == "2",
                UseSystemProxy = option == "2",
                ProxyAddress = node.GetStringSetting("ADDRESS", 0),
                ProxyPort = int.TryParse(node.GetStringSetting("PORT", 0), out port) ? port : 0,
                ProxyScriptAddress = node.GetStringSetting("OPTIONSCRIPT", 0) == "1" ? node.GetStringSetting("SCRIPTADDRESS", 0) : "",
                Domain = node.GetStringSetting("DOMAIN", 0),
                User = node.GetStringSetting("USER", 0),
                Password = password.Length == 0 ? "" : Encoding.Unicode.GetString(ProtectedData.Unprotect(Convert.FromBase64String(password),
                    Encoding.Unicode.GetBytes("USER.QuariLio.EData.PROXY.PASSWORD"), DataProtectionScope.CurrentUser)),
            };
        }
    }
}
