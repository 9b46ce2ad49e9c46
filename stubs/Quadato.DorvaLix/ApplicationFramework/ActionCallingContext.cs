// Host stand-in: the string parameters handed to an action (names in any case, as on the host's command line) and the
// strings an action hands back (not the real platform).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quadato.DorvaLix.ApplicationFramework
{
    public partial class ActionCallingContext
    {
        private readonly Dictionary<string, string> m_parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private string[] m_strings = new string[0];

        /// <summary>Adds a parameter; a name already there is overwritten.</summary>
        public void AddParameter(string strName, string strValue)
        {
            m_parameters[strName] = strValue ?? "";
        }

        /// <summary>True when the parameter exists; its value is written to strValue.</summary>
        public bool GetParameter(string strName, ref string strValue)
        {
            string value;
            if (!m_parameters.TryGetValue(strName, out value))
                return false;
            strValue = value;
            return true;
        }

        public string[] GetParameters()
        {
            return m_parameters.Keys.ToArray();
        }

        public int GetParameterCount()
        {
            return m_parameters.Count;
        }

        public void SetStrings(string[] strings)
        {
            m_strings = strings;
        }

        /// <summary>The strings the action handed back with <see cref="SetStrings"/>.</summary>
        public string[] GetStrings()
        {
            return m_strings;
        }
    }
}
