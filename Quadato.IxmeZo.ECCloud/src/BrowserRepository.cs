/*
 * Keeps one configuration per dialog name for the life of the process. Each is created on first
 * request, so bindings added before a browser opens are still found when it opens.
 */
using System.Collections.Generic;

namespace Quadato.IxmeZo.ECCloud
{
    public static class BrowserRepository
    {
        private static Dictionary<string, BrowserConfiguration> m_browserDictionary = new Dictionary<string, BrowserConfiguration>();

        public static BrowserConfiguration GetBrowserConfiguration(string name)
        {
            if (!m_browserDictionary.ContainsKey(name))
            {
                var browser = new BrowserConfiguration(name);
                m_browserDictionary.Add(name, browser);
            }
            return m_browserDictionary[name];
        }
    }
}
