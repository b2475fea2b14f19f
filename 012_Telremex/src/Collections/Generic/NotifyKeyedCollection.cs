/*
 * Keeps items in a list and derives each item's key through the abstract GetKeyForItem, refusing
 * to add or insert an item whose key matches one already present under the current equality
 * comparer. Add, InsertItem, SetItem, RemoveItem, Remove and Clear change the list and then raise
 * CollectionChanged with Add, Replace, Remove or Clear arguments that carry read-only arrays of
 * the affected items and their positions. While a reference-type item that implements
 * INotifyPropertyChanged is in the list, it is subscribed to OnItemPropertyChanged, which passes
 * its changes on through ItemPropertyChanged. Lookups by key are linear scans over the list, and
 * IndexAccessor offers positional access through GetItem and SetItem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Telremex.Collections.Generic
{
    /// <summary>
    /// Keys are never stored: GetKeyForItem is called again on every lookup and comparison, so
    /// uniqueness is checked only when an item enters or replaces another, not if its key changes
    /// later.
    /// </summary>
    [Serializable]
    [ComVisible(false)]
    [DebuggerDisplay("Count = {Count}")]
    public abstract class NotifyKeyedCollection<TKey, TItem> :
        ICollection<TItem>,
        INotifyCollectionChanged,
        INotifyItemCollectionChanged
    {
        #region Private fields

        /// <summary>
        /// Holds the items in insertion order; positions in this list are the indexes reported in
        /// CollectionChanged arguments and used by IndexAccessor.
        /// </summary>
        private List<TItem> m_collection;

        /// <summary>
        /// Used directly by Contains, FindItem, KeyEquals and ItemEquals; it is first set by the
        /// constructor through SetEqualityComparer.
        /// </summary>
        private IEqualityComparer<TKey> m_equalityComparer;

        /// <summary>
        /// Locally cached value indicating whether or not the TKey
        /// type is of a value type.
        /// </summary>
        private bool m_isKeyTypeValue = typeof(TKey).IsValueType;

        /// <summary>
        /// Locally cached value indicating whether or not the TItem
        /// type is of a value type.
        /// </summary>
        private bool m_isItemTypeValue = typeof(TItem).IsValueType;


        /// <summary>
        /// Backing delegates for the CollectionChanged and ItemPropertyChanged events, updated only
        /// through the compare-and-swap loops in the event accessors.
        /// </summary>
        private NotifyCollectionChangedEventHandler collectionChanged;
        private PropertyChangedEventHandler itemPropertyChanged;

        #endregion

        /// <summary>
        /// Derived classes map an item to its key; this is called for every item scanned by lookups
        /// and duplicate checks.
        /// </summary>
        protected abstract TKey GetKeyForItem(TItem item);

        public IEqualityComparer<TKey> Comparer
        {
            get
            {
                return GetEqualityComparer();
            }
        }

        /// <summary>
        /// Получить
        /// </summary>
        public TItem this[TKey key]
        {
            get
            {
                // Throws KeyNotFoundException when no item has this key, as GetItemWithKey does.
                return GetItemWithKey(key);
            }
            set
            {
                // Replaces only an existing entry: the key must already be present and the new
                // item's key must equal it.
                SetItemWithKey(key, value);
            }
        }

        /// <summary>
        /// Created once in Initialize and bound to this collection.
        /// </summary>
        private IndexAccessor m_index;
        public IndexAccessor Index
        {
            get
            {
                return m_index;
            }
        }

        internal bool IsKeyTypeValue
        {
            get
            {
                return m_isKeyTypeValue;
            }
        }

        #region Constructors

        protected NotifyKeyedCollection()
            : this(EqualityComparer<TKey>.Default)
        {
        }

        protected NotifyKeyedCollection(IEqualityComparer<TKey> comparer)
            : base()
        {
            // Initialize runs first so the list exists; validation is skipped because the new list
            // is empty.
            Initialize();
            SetEqualityComparer(comparer, false);
        }

        #endregion

        #region Public properties and methods

        /// <summary>
        /// Scans from the start and stops at the first item whose derived key matches, so the cost
        /// grows with Count.
        /// </summary>
        public bool Contains(TKey key)
        {
            foreach (TItem item in m_collection)
            {
                if (m_equalityComparer.Equals(GetKeyForItem(item), key))
                {
                    return true;
                }
            }
            return false;
        }

        public bool Remove(TKey key)
        {
            FindResult<TItem> result = FindItem(key);
            // The short-circuit skips Remove(TItem) when the key is absent; when found, that
            // overload removes the item by item equality and raises the Remove event.
            return result.Result && Remove(result.Item);
        }

        #endregion

        #region Protected properties and methods

        /// <summary>
        /// Only the Comparer property goes through this method; the internal lookups read
        /// m_equalityComparer directly, so an override changes what Comparer returns but not how
        /// keys are matched.
        /// </summary>
        protected virtual IEqualityComparer<TKey> GetEqualityComparer()
        {
            return m_equalityComparer;
        }

        protected internal virtual TItem GetItemWithKey(TKey key)
        {
            FindResult<TItem> result = FindItem(key);
            if (result.Result)
            {
                return result.Item;
            }

            throw new System.Collections.Generic.KeyNotFoundException(Resources.KeyNotFoundException);
        }

        protected virtual TItem GetItem(int index)
        {
            if (index < 0 || index >= m_collection.Count) throw new ArgumentOutOfRangeException(Resources.ArgumentOutOfRange_Index);
            return m_collection[index];
        }

        /// <summary>
        /// The new comparer is stored before validation, so if ValidationUniqueItems throws, the
        /// collection keeps the new comparer. The check is a reference comparison, so passing the
        /// current instance does nothing.
        /// </summary>
        protected internal virtual void SetEqualityComparer(IEqualityComparer<TKey> comparer, bool forceValidation)
        {
            if (m_equalityComparer != comparer)
            {
                m_equalityComparer = comparer;
                if (forceValidation)
                {
                    ValidationUniqueItems();
                }
            }
        }

        protected internal virtual void SetItemWithKey(TKey key, TItem item)
        {
            // GetItemWithKey throws for an unknown key, so this setter can never add an item.
            TItem exceptItem = GetItemWithKey(key);
            // For example, setting this["A"] to an item whose key is "B" throws ArgumentException
            // even if "B" is unused.
            if (!KeyEquals(GetKeyForItem(exceptItem), GetKeyForItem(item)))
            {
                throw new ArgumentException(Resources.Argument_ItemKeyMismatch);
            }
            // IndexOf finds the first position whose item equals the found item by TItem equality.
            int index = m_collection.IndexOf(exceptItem);
            SetItem(index, item);
        }

        protected virtual void SetItem(int index, TItem item)
        {
            if (index < 0 || index >= m_collection.Count) throw new ArgumentOutOfRangeException(Resources.ArgumentOutOfRange_Index);

            // When the new item equals the current one, nothing changes and no event is raised.
            if (!m_collection[index].Equals(item))
            {
                TItem oldTtem = m_collection[index];
                TKey itemKey = GetKeyForItem(oldTtem);
                TKey key = GetKeyForItem(item);

                // The old item is excluded from the duplicate check, so an item can be replaced by
                // another with the same key; a key held by any other item throws.
                if (ContainsMasterKey(key, oldTtem))
                {
                    throw new ArgumentException(Resources.Argument_TwoItemsWithEqualKey, "item");
                }

                TItem[] oldItems = new TItem[] { oldTtem };
                TItem[] newItems = new TItem[] { item };
                m_collection[index] = item;
                NotifyCollectionChangedEventArgs e = new NotifyCollectionChangedEventArgs()
                {
                    Action = NotifyCollectionChangedAction.Replace,
                    NewItems = ArrayList.ReadOnly(newItems),
                    NewStartingIndex = index,
                    OldItems = ArrayList.ReadOnly(oldItems),
                    OldStartingIndex = index
                };

                // The property-change subscription moves from the outgoing item to the incoming
                // one, so only items still in the list keep relaying.
                if (!m_isItemTypeValue)
                {
                    if (oldTtem is INotifyPropertyChanged)
                    {
                        ((INotifyPropertyChanged)(object)oldTtem).PropertyChanged -= OnItemPropertyChanged;
                    }
                    if (item is INotifyPropertyChanged)
                    {
                        ((INotifyPropertyChanged)(object)item).PropertyChanged += OnItemPropertyChanged;
                    }
                }

                // Raised after the list slot and the subscriptions are updated, so handlers see
                // the new state.
                OnCollectionChanged(e);
            }
        }

        /// <summary>
        /// True when an item other than the exception, compared with item.Equals, has a key equal
        /// to the given one.
        /// </summary>
        protected bool ContainsMasterKey(TKey key, TItem exception)
        {
            foreach (TItem item in this)
            {
                if (KeyEquals(GetKeyForItem(item), key) && !item.Equals(exception))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same check with a list of exclusions; a null list excludes nothing.
        /// </summary>
        protected bool ContainsMasterKey(TKey key, List<TItem> exception)
        {
            foreach (TItem item in this)
            {
                if (KeyEquals(GetKeyForItem(item), key) && (exception == null || !exception.Contains(item)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first matching item. When there is no match it returns a parameterless
        /// FindResult, and callers test Result before reading Item.
        /// </summary>
        protected FindResult<TItem> FindItem(TKey key)
        {
            foreach (TItem item in m_collection)
            {
                if (m_equalityComparer.Equals(GetKeyForItem(item), key))
                {
                    return new FindResult<TItem>(item, true);
                }
            }

            return new FindResult<TItem>();
        }

        protected virtual void InsertItem(int index, TItem item)
        {
            // An index equal to Count is allowed and appends the item.
            if (index < 0 || index > m_collection.Count) throw new ArgumentOutOfRangeException(Resources.ArgumentOutOfRange_Index);
            if (Contains(GetKeyForItem(item)))
            {
                throw new ArgumentException(Resources.Argument_TwoItemsWithEqualKey);
            }

            // The item is subscribed before it enters the list and before the event is raised.
            if (!m_isItemTypeValue && item is INotifyPropertyChanged)
            {
                ((INotifyPropertyChanged)(object)item).PropertyChanged += OnItemPropertyChanged;
            }
            m_collection.Insert(index, item);
            TItem[] newItems = new TItem[] { item };
            NotifyCollectionChangedEventArgs e = new NotifyCollectionChangedEventArgs()
            {
                Action = NotifyCollectionChangedAction.Add,
                NewItems = ArrayList.ReadOnly(newItems),
                NewStartingIndex = index,
                OldItems = null,
                OldStartingIndex = -1
            };
            OnCollectionChanged(e);
        }

        protected virtual void RemoveItem(int index)
        {
            if (index < 0 || index > m_collection.Count) throw new ArgumentOutOfRangeException(Resources.ArgumentOutOfRange_Index);

            // The item is read before removal so the event and the unsubscribe can still reference
            // it.
            TItem item = GetItem(index);
            m_collection.RemoveAt(index);
            TItem[] oldItems = new TItem[] { item };
            NotifyCollectionChangedEventArgs e = new NotifyCollectionChangedEventArgs()
            {
                Action = NotifyCollectionChangedAction.Remove,
                NewItems = null,
                NewStartingIndex = -1,
                OldItems = ArrayList.ReadOnly(oldItems),
                OldStartingIndex = index
            };

            if (!m_isItemTypeValue && item is INotifyPropertyChanged)
            {
                ((INotifyPropertyChanged)(object)item).PropertyChanged -= OnItemPropertyChanged;
            }
            OnCollectionChanged(e);
        }

        /// <summary>
        /// Compares every pair by derived key, n(n-1)/2 comparisons, and throws
        /// ApplicationException at the first pair with equal keys; zero or one item is always
        /// valid.
        /// </summary>
        protected virtual void ValidationUniqueItems()
        {
            if (m_collection.Count > 1)
            {
                for (int i = 0; i < m_collection.Count - 1; i++)
                {
                    for (int j = i + 1; j < m_collection.Count; j++)
                    {
                        if (ItemEquals(m_collection[i], m_collection[j]))
                        {
                            throw new ApplicationException(Resources.InvalidOperation_DuplicateKeys);
                        }
                    }
                }
            }
        }

        protected bool ItemEquals(TItem item1, TItem item2)
        {
            return m_equalityComparer.Equals(GetKeyForItem(item1), GetKeyForItem(item2));
        }

        protected bool KeyEquals(TKey key1, TKey key2)
        {
            return m_equalityComparer.Equals(key1, key2);
        }

        /// <summary>
        /// The sender passed on is the item that changed, not this collection.
        /// </summary>
        protected void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (itemPropertyChanged != null)
            {
                itemPropertyChanged(sender, e);
            }
        }

        /// <summary>
        /// Handlers receive this collection as sender; the call is skipped when no one is
        /// subscribed.
        /// </summary>
        protected void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (collectionChanged != null)
            {
                collectionChanged(this, e);
            }
        }

        #endregion

        private void Initialize()
        {
            m_collection = new List<TItem>();
            m_index = new IndexAccessor(this);
        }

        #region Implement interfaces

        /// <summary>
        /// Appends after the same key-uniqueness check as InsertItem; the reported index comes from
        /// IndexOf after the append.
        /// </summary>
        public void Add(TItem item)
        {
            if (Contains(GetKeyForItem(item)))
            {
                throw new ArgumentException(Resources.Argument_TwoItemsWithEqualKey);
            }
            if (!m_isItemTypeValue && item is INotifyPropertyChanged)
            {
                ((INotifyPropertyChanged)(object)item).PropertyChanged += OnItemPropertyChanged;
            }
            m_collection.Add(item);
            int index = m_collection.IndexOf(item);
            TItem[] newItems = new TItem[] { item };
            NotifyCollectionChangedEventArgs e = new NotifyCollectionChangedEventArgs()
            {
                Action = NotifyCollectionChangedAction.Add,
                NewItems = ArrayList.ReadOnly(newItems),
                NewStartingIndex = index,
                OldItems = null,
                OldStartingIndex = -1
            };
            OnCollectionChanged(e);
        }

        /// <summary>
        /// Unsubscribes from every item first, then copies the items out before clearing so the
        /// Clear event can report them. For example, with 3 items OldItems holds all 3 and
        /// OldStartingIndex is 0; with none, OldItems is null and the index is -1.
        /// </summary>
        public void Clear()
        {
            if (!m_isItemTypeValue)
            {
                foreach (TItem item in m_collection)
                {
                    if (item is INotifyPropertyChanged)
                    {
                        ((INotifyPropertyChanged)(object)item).PropertyChanged -= OnItemPropertyChanged;
                    }
                }
            }

            NotifyCollectionChangedEventArgs e = new NotifyCollectionChangedEventArgs();

            TItem[] oldItems = new TItem[m_collection.Count];
            m_collection.CopyTo(oldItems, 0);
            m_collection.Clear();

            e.Action = NotifyCollectionChangedAction.Clear;
            e.NewItems = null;
            e.NewStartingIndex = -1;
            if (oldItems.Length > 0)
            {
                e.OldItems = ArrayList.ReadOnly(oldItems);
                e.OldStartingIndex = 0;
            }
            else
            {
                e.OldItems = null;
                e.OldStartingIndex = -1;
            }
            OnCollectionChanged(e);
        }

        /// <summary>
        /// Uses item equality through the list, not key matching, unlike Contains(TKey).
        /// </summary>
        public bool Contains(TItem item)
        {
            return m_collection.Contains(item);
        }

        public void CopyTo(TItem[] array, int arrayIndex)
        {
            m_collection.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get
            {
                return m_collection.Count;
            }
        }

        /// <summary>
        /// Passes through the backing List, whose ICollection view reports false.
        /// </summary>
        bool ICollection<TItem>.IsReadOnly
        {
            get
            {
                return ((ICollection<TItem>)m_collection).IsReadOnly;
            }
        }

        /// <summary>
        /// The index and the old item are captured before removal so the event reports the position
        /// the item had.
        /// </summary>
        public bool Remove(TItem item)
        {
            int index = m_collection.IndexOf(item);
            if (index >= 0)
            {
                TItem[] oldItems = new TItem[] { m_collection[index] };
                if (m_collection.Remove(item))
                {
                    NotifyCollectionChangedEventArgs e = new NotifyCollectionChangedEventArgs()
                    {
                        Action = NotifyCollectionChangedAction.Remove,
                        NewItems = null,
                        NewStartingIndex = -1,
                        OldItems = ArrayList.ReadOnly(oldItems),
                        OldStartingIndex = index
                    };
                    if (!m_isItemTypeValue && item is INotifyPropertyChanged)
                    {
                        ((INotifyPropertyChanged)(object)item).PropertyChanged -= OnItemPropertyChanged;
                    }
                    OnCollectionChanged(e);
                    return true;
                }
            }
            return false;
        }

        public IEnumerator<TItem> GetEnumerator()
        {
            return m_collection.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_collection.GetEnumerator();
        }

        /// <summary>
        /// Lock-free accessors: each builds a combined or reduced delegate from a snapshot and
        /// swaps it in only if the field still holds that snapshot, retrying when another thread
        /// changed it in between.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add
            {
                NotifyCollectionChangedEventHandler handler = collectionChanged;
                NotifyCollectionChangedEventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    NotifyCollectionChangedEventHandler newHandler = (NotifyCollectionChangedEventHandler)Delegate.Combine(oldHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref collectionChanged, newHandler, oldHandler);
                } while (handler != oldHandler);
            }
            remove
            {
                NotifyCollectionChangedEventHandler handler = collectionChanged;
                NotifyCollectionChangedEventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    NotifyCollectionChangedEventHandler newHandler = (NotifyCollectionChangedEventHandler)Delegate.Remove(oldHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref collectionChanged, newHandler, oldHandler);
                } while (handler != oldHandler);
            }
        }
        /// <summary>
        /// Same compare-and-swap pattern as CollectionChanged, over the delegate that relays item
        /// property changes.
        /// </summary>
        public event PropertyChangedEventHandler ItemPropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler = itemPropertyChanged;
                PropertyChangedEventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Combine(oldHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref itemPropertyChanged, newHandler, oldHandler);
                } while (handler != oldHandler);
            }
            remove
            {
                PropertyChangedEventHandler handler = itemPropertyChanged;
                PropertyChangedEventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Remove(oldHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref itemPropertyChanged, newHandler, oldHandler);
                } while (handler != oldHandler);
            }
        }

        #endregion

        #region Nested types

        /// <summary>
        /// A positional view of the owner. Reads go through GetItem and writes through SetItem, so
        /// writes get the same range check, duplicate-key check and Replace event.
        /// </summary>
        public sealed class IndexAccessor
        {
            private NotifyKeyedCollection<TKey, TItem> m_owner;

            internal IndexAccessor(NotifyKeyedCollection<TKey, TItem> owner)
            {
                m_owner = owner;
            }

            public TItem this[int index]
            {
                get
                {
                    return m_owner.GetItem(index);
                }
                set
                {
                    m_owner.SetItem(index, value);
                }
            }
        }
        #endregion
    }
}
