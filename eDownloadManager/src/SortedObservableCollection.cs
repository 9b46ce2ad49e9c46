/*
 * Extends SortedCollection with the collection-change and property-change events that data-binding
 * clients listen for. These are raised after each insert, removal, replacement or clear.
 * Exceptions from event handlers are caught and logged as errors through the shared Logging
 * instance, so a failing subscriber never stops the change itself.
 */
using eDownloadManager;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;

namespace eDownloadManager
{
    public class SortedObservableCollection<TValue> : SortedCollection<TValue>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        // Logging instance for writing debug messages
        private Logging m_lLog = Logging.Instance;

        #region Public (and Protected) Members

        public SortedObservableCollection() : base()
        {
        }

        public SortedObservableCollection(IComparer<TValue> comparer) : base(comparer)
        {
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Errors are logged at Verbose level. Because WriteLogging always writes Error messages,
        /// they reach the file whatever the debug level.
        /// </summary>
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
                try
                {
                    CollectionChanged(this, e);
                }
                catch (Exception ex)
                {
                    m_lLog.WriteLogging(ex.ToString(), Logging.MessageType.Error, Logging.MessageLevel.Verbose);
                }
        }

        void OnCollectionChanged(NotifyCollectionChangedAction action, object item, int index)
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, item, index));
        }

        /// <summary>
        /// The event-args constructor takes the new item before the old one, hence the swapped
        /// order when forwarding.
        /// </summary>
        void OnCollectionChanged(NotifyCollectionChangedAction action, object oldItem, object newItem, int index)
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, newItem, oldItem, index));
        }

        void OnCollectionChanged(NotifyCollectionChangedAction action, object item, int index, int oldIndex)
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, item, index, oldIndex));
        }

        void OnCollectionReset()
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                try
                {
                    PropertyChanged(this, e);
                }
                catch (Exception ex)
                {
                    m_lLog.WriteLogging(ex.ToString(), Logging.MessageType.Error, Logging.MessageLevel.Verbose);
                }
        }

        void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The notifications are raised only after the base insert has finished, and they report
        /// the index passed in.
        /// </summary>
        public override void Insert(int index, TValue value)
        {
            base.Insert(index, value);

            // "Item[]" is the property name bindings watch for indexer changes.
            OnPropertyChanged("Count");
            OnPropertyChanged("Item[]");
            OnCollectionChanged(NotifyCollectionChangedAction.Add, value, index);
        }

        public override void RemoveAt(int index)
        {
            // The item is read before removal so the Remove notification can carry it.
            TValue value = this[index];
            base.RemoveAt(index);

            OnPropertyChanged("Item[]");
            OnPropertyChanged("Count");            
            OnCollectionChanged(NotifyCollectionChangedAction.Remove, value, index);
        }

        public override TValue this[int index]
        {
            get { return base[index]; }
            set
            {
                // The old value is captured first so the Replace notification can report both
                // items at the same index.
                TValue oldValue = base[index];
                base[index] = value;

                OnPropertyChanged("Item[]");
                OnCollectionChanged(NotifyCollectionChangedAction.Replace, oldValue, value, index);
            }
        }

        /// <summary>
        /// Clear raises the Count and Item[] property notifications that the other changes send,
        /// followed by a Reset.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            OnPropertyChanged("Count");
            OnPropertyChanged("Item[]");
            OnCollectionReset();
        }

        #endregion
    }
}
