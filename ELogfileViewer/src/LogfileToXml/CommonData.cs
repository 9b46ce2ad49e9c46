using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace LogfileToXml
{
    // Facts the log's header lines carry as "Key: Value", e.g.
    // 10.04.2017 08:23:35 (02.08.2014 10:09:50 Version: 2.7.3)
    public static class CommonData
    {
        private static Dictionary<string, string> m_commonData = new Dictionary<string, string>();

        public static void initCommonData()
        {
            m_commonData.Clear();
        }

        public static void parseTrace(ref string sTrace)
        {
            Match m = Regex.Match(sTrace, @"\([0-9]{2}.[0-9]{2}.[0-9]{4} [0-9]{2}:[0-9]{2}:[0-9]{2} ([A-Z][a-z][A-Za-z ]*): (.+)\)");
            // the first value of a key is the header's
            if (m.Success && !m_commonData.ContainsKey(m.Groups[1].Value))
                m_commonData.Add(m.Groups[1].Value, m.Groups[2].Value);
        }

        public static Dictionary<string, string> getCommonData()
        {
            return m_commonData;
        }
    }
}
