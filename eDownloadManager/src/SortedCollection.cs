/*
 * A list kept in the order of its comparer: Add puts each item before the first one that sorts
 * after it. Insert, RemoveAt, the indexer and Clear are virtual so that SortedObservableCollection
 * can report the changes; the non-generic IList lets WPF sort and show it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace eDownloadManager
{
    /// <summary>
    /// Only Add keeps the order. Insert, the indexer setter and the IList members place items
    /// exactly where told, without checking them against the comparer.
    /// </summary>
    public class SortedCollection<T> : IList, IEnumerable<T>
    {
        private readonly List<T> m_lItems = new List<T>();
        private readonly IComparer<T> m_comparer;

        public SortedCollection() : this(Comparer<T>.Default)
        {
        }

        public SortedCollection(IComparer<T> comparer)
        {
            m_comparer = comparer;
        }

        public int Count { get { return m_lItems.Count; } }

        public void Add(T value)
        {
            int index = 0;
            // A linear scan that stops at the first item sorting strictly after value. Equal items
            // therefore go after existing equals: adding 3 to [1,3,3,5] gives index 3.
            while (index < m_lItems.Count && m_comparer.Compare(m_lItems[index], value) <= 0)
                index++;
            Insert(index, value);
        }

        /// <summary>
        /// Contains and IndexOf use the type's default equality, not the comparer, so an item can
        /// sort as equal yet not be found.
        /// </summary>
        public bool Contains(T value) { return m_lItems.Contains(value); }

        public int IndexOf(T value) { return m_lItems.IndexOf(value); }

        public virtual void Insert(int index, T value) { m_lItems.Insert(index, value); }

        public virtual void RemoveAt(int index) { m_lItems.RemoveAt(index); }

        public virtual T this[int index]
        {
            get { return m_lItems[index]; }
            set { m_lItems[index] = value; }
        }

        public virtual void Clear() { m_lItems.Clear(); }

        public IEnumerator<T> GetEnumerator() { return m_lItems.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return m_lItems.GetEnumerator(); }

        #region IList
        /// <summary>
        /// Reports the index of the first equal item. With duplicates, this can differ from the
        /// position where Add actually inserted value.
        /// </summary>
        int IList.Add(object value) { Add((T)value); return IndexOf((T)value); }
        bool IList.Contains(object value) { return value is T && Contains((T)value); }
        int IList.IndexOf(object value) { return value is T ? IndexOf((T)value) : -1; }
        void IList.Insert(int index, object value) { Insert(index, (T)value); }
        /// <summary>
        /// Removes only the first equal item. It does nothing for an absent value or an object of
        /// another type.
        /// </summary>
        void IList.Remove(object value) { if (value is T && IndexOf((T)value) >= 0) RemoveAt(IndexOf((T)value)); }
        /// <summary>
        /// The setter casts, so assigning an object that is not a T throws InvalidCastException.
        /// </summary>
        object IList.this[int index] { get { return this[index]; } set { this[index] = (T)value; } }
        bool IList.IsFixedSize { get { return false; } }
        bool IList.IsReadOnly { get { return false; } }
        void ICollection.CopyTo(Array array, int index) { ((ICollection)m_lItems).CopyTo(array, index); }
        bool ICollection.IsSynchronized { get { return false; } }
        object ICollection.SyncRoot { get { return ((ICollection)m_lItems).SyncRoot; } }
        #endregion
    }
}
