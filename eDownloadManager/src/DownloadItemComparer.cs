/*
 * Orders download items by their ToString text, descending and ignoring case under the current
 * culture.
 */
namespace eDownloadManager
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Download Item Comparer to Compare & sort the list of Download Item
    /// </summary>
    public class DownloadItemComparer : IComparer<DownloadItem>
    {
        #region COMPARER MEMBERS
        /// <summary>
        /// Compare under reverse alphabet order
        /// </summary>
        /// <param name="x">Left page Item to compare</param>
        /// <param name="y">Right page Item to compare</param>
        /// <returns>Comparer output</returns>
        public int Compare(DownloadItem x, DownloadItem y)
        {
            // Passing y before x reverses the result: for "apple" and "Banana" it returns a
            // positive value, so "Banana" sorts first.
            return String.Compare(y.ToString(), x.ToString(), StringComparison.CurrentCultureIgnoreCase);
        }
        #endregion
    }
}
