/*
 * Keeps one BrowserConfiguration per browser name for the whole process and creates it on first
 * request.
 */
using System.Collections.Generic;

namespace Quadato.IxmeZo.EC
{
    /// <summary>
    /// Repository for all known browser and their configuration
    /// </summary>
    public static class BrowserRepository
    {
        /// <summary>
        /// Static and keyed by exact name, so all callers asking for the same name share one
        /// configuration.
        /// </summary>
        static Dictionary<string, BrowserConfiguration> m_browserDictionary = new Dictionary<string, BrowserConfiguration>();
        #region Public Methods
        /// <summary>
        /// Gets the browser configuration for the browser with the given name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static BrowserConfiguration GetBrowserConfiguration(string name)
        {
            // Works as get-or-create: the first call for "TypicalUI" adds a new configuration, and
            // later calls return that same instance. A null name throws from the dictionary.
            if (m_browserDictionary.ContainsKey(name) == false)
            {
                BrowserConfiguration currentConfiguration = new BrowserConfiguration(name);
                m_browserDictionary.Add(name, currentConfiguration);
            }
            return m_browserDictionary[name];
        }

        private static void AddBinding(string nameOfBrowser, string nameOfJavascriptObject, object obj)
        {
            // Goes through get-or-create, so binding to an unknown browser name also creates its
            // configuration.
            BrowserRepository.GetBrowserConfiguration(nameOfBrowser).BindingsToJavascript.AddBinding(nameOfJavascriptObject, obj);
        }
        #endregion
    }
}
