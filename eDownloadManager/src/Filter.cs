/*
 * Parses filter strings of the form "product;version" into a map from lower-cased product name to
 * its versions. It then answers which products are filtered and which versions belong to one
 * product. The map is built once in the constructor and only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace eDownloadManager
{
    public class Filter
    { 
        private Dictionary<string, StringCollection> m_Filter = new Dictionary<string, StringCollection>();
        private StringCollection m_Products = new StringCollection();
        private StringCollection m_Versions = new StringCollection();
        public Filter(StringCollection FilterStrings)
        {
            // Each entry is split on ';', and only the first two fields are used: "Foo;2.1" adds
            // version "2.1" under key "foo", and a bare "Foo" gives "foo" an empty version list.
            foreach (string strFilter in FilterStrings)
            {
                string[] aryFilter = strFilter.Split(';');
                string strFilterProduct = aryFilter[0].ToLower();
                if (m_Filter.ContainsKey(strFilterProduct) && aryFilter.Length > 1)
                {
                    // ok we have alreday the product, so add only the version
                    m_Filter[strFilterProduct].Add(aryFilter[1]);
                }
                else if (!m_Filter.ContainsKey(strFilterProduct))
                {
                    StringCollection strVersions = new StringCollection();
                    if (aryFilter.Length > 1)
                    {
                        strVersions.Add(aryFilter[1]);
                    }
                    m_Filter.Add(strFilterProduct, strVersions);
                }
            }
        }

        /// <summary>
        /// Matching ignores case because keys are stored lower-cased. An unknown product gets a new
        /// empty collection, never null. A known product returns the stored collection itself, so
        /// adding to it changes the filter.
        /// </summary>
        public StringCollection Versions(string ProductName)
        {
            // We search for the exact name of the Product with ToLower()
            if (m_Filter.ContainsKey(ProductName.ToLower()))
            {
                return m_Filter[ProductName.ToLower()];
            }
            return new StringCollection();
        }

        /// <summary>
        /// Copies the keys into a new collection, so changing the result leaves the filter
        /// untouched.
        /// </summary>
        public StringCollection Products()
        {
            string[] s = new string[m_Filter.Count];
            m_Filter.Keys.CopyTo(s, 0);
            StringCollection p = new StringCollection();
            p.AddRange(s);
            return p;
        }

        static public Filter GetFilter(StringCollection FilterSettings)
        {
            return new Filter(FilterSettings);
        }
    }
}
