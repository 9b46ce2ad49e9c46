/*
 * Parses the query part of a portal URL into a key-value table and answers lookups by key. The
 * constructor does all the parsing at once: it takes the query text, either partly unescaped or as
 * written after the first '?', splits it on '&' and then '=', and fills the table, so later calls
 * only read it. A repeated key keeps its last value, and a key without '=' maps to an empty
 * string. A pair with more than one '=' makes the constructor throw.
 */
namespace Quadato.QuariLio.EData
{
    using Quadato.DorvaLix.Base;
    using System;
    using System.Web;
    using System.Collections.Generic;
    /**
     * Internal representation of an query part of an URL. This means the part from ? to #. The parsing
     * does not start at # because this may contain a part that starts with ? which would be erroneously
     * interpreted as a query. The URL decoding shall be disabled when not needed (e.g. to get only the value
     * of computer name instead of those in the manifest).
     */
    public class UrlQuery
    {
        public const string MANIFEST = "manifest";
        public const string PART_NR = "partnr";
        public const string LOCATOR = "locator";
        public const string PHP_SESSION_ID = "PHPSESSID";
        public const string VARIANT = "mvariant";
        public const string REPTYPE = "mreptype";
        public const string P8_PART_NR = "p8partnr";

        private Uri mUri;
        // split the query by using escaped ampersand to not confuse parameters in a locator with parameters to the current page 
        private Dictionary<string, string> mQuery = new Dictionary<string, string>();
        /// <summary>
        /// The query text without the leading '?', as it was before splitting.
        /// </summary>
        private string mSafeEscapedQuery;

        /**
         * Construct an query representation from an URI.
         *
         * @param uri The URI where the query is from.
         * @param bUnescapeDataString True if the data is partially escaped.
         */
        public UrlQuery(Uri uri, bool bUnescapeDataString = true)
        {
            mUri = uri;
            // SafeUnescaped leaves escaped delimiters such as %26 and %3D escaped, so the splits
            // below see only the real separators and Uri.UnescapeDataString decodes the values
            // afterwards. With unescaping off, the raw text after the first '?' and before any '#'
            // is used, or an empty string when there is none.
            string originalBeforeFragment = mUri.OriginalString.Split('#')[0];
            mSafeEscapedQuery = bUnescapeDataString ? mUri.GetComponents(UriComponents.Query, UriFormat.SafeUnescaped) :
                                                     (originalBeforeFragment.IndexOf("?") >= 0) ? originalBeforeFragment.Substring(originalBeforeFragment.IndexOf("?") + 1) : String.Empty;

            // An empty query still yields one empty pair, which stores the key "" with the value
            // "".
            string[] pairs = mSafeEscapedQuery.Split(new char[] { '&' });
            foreach (string pair in pairs)
            {
                string[] keyValue = pair.Split(new char[] { '=' });
                // For "partnr=A%20B&x" this stores partnr as "A B" (or "A%20B" without unescaping)
                // and x as "". A pair like "a=1=2" splits into three parts and makes the
                // constructor throw with the full URI in the message.
                if (keyValue.Length == 2)
                {
                    mQuery[keyValue[0]] = bUnescapeDataString ? Uri.UnescapeDataString(keyValue[1]) : keyValue[1];
                }
                else if (keyValue.Length == 1)
                {
                    mQuery[keyValue[0]] = "";
                }
                else
                {
                    throw new Exception(Quadato.QuariLio.EData.Properties.Resources.InvalidQueryInURL + " " + mUri.AbsoluteUri);
                }
            }
        }

        /**
         * Returns true if it contains the key and the value after the '=' sign is equal to the given value.
         * 
         * @param key The key of query element to compare (the string before '=').
         * @param value The value to compare.
         * @return True if query element key is equal and its value is same.
         */
        public bool contains(string key, string value)
        {
            // A linear scan over the keys, equal to a dictionary lookup. Keys and values are
            // compared with ordinal, case-sensitive string equality.
            foreach (string query_key in mQuery.Keys)
            {
                if (query_key == key && mQuery[query_key] == value)
                    return true;
            }
            return false;
        }

        /**
         * Returns true if it contains the key.
         * 
         * @param key The key of query element to compare (the string before '=').
         * @return True if query element key is equal.
         */
        public bool contains(string key)
        {
            foreach (string query_key in mQuery.Keys)
            {
                if (query_key == key)
                    return true;
            }
            return false;
        }

        /**
         * Get the value after the '=' for the given key, throws an exception if key not found.
         * 
         * @param key The key to search (the string before '=').
         * @return The value of the injected key.
         * @throw Exception if key is not found.
         */
        public string getValue(string key)
        {
            // A missing key throws a BaseException at trace level. A key that was present without
            // '=' returns an empty string rather than throwing.
            if (!contains(key))
                throw new BaseException(string.Format(Quadato.QuariLio.EData.Properties.Resources.CannotFindUrlParameter, key), MessageLevel.eTrace);
            return mQuery[key];
        }
    }
}
