/*
 * Gives code access to localized strings held in this XAML resource dictionary, creating one
 * shared instance on first request and reusing it.
 */
using System.Resources;
using System.Windows;

namespace Quadato.ObsaDex.WPF.Controls
{
    public partial class SDKResources : ResourceDictionary
    {
        public SDKResources()
        {
            InitializeComponent();
        }

        private static SDKResources m_instance = null;

        public static string GetStringValue(string strKey)
        {
            if (m_instance == null)
            {
                m_instance = new SDKResources();
            }

            // A missing key yields null from the indexer, so callers receive null.
            object obj = m_instance[strKey];
            if (obj != null)
            {
                return obj.ToString();
            }

            return null;
        }
    }
}
