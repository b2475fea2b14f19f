/*
 * Wraps a list of key/value entries as a dictionary whose operations are gated by a set of
 * CollectionAccess flags, which take effect only after Lock is called. The entries live in one
 * observable list, and its change events drive two mirror lists, Keys and Values, kept
 * index-aligned with it so the nth key and value belong to the nth entry. Adds, removes and clears
 * go through the entry list and reach the mirrors through those events, while the indexer setter
 * edits an entry in place and patches the value list itself. Lock is one-way: it sets the flag
 * once and stamps every existing entry with read/write marks derived from the flags.
 */
using System;
using Telremex.Collections.Generic;

namespace Telremex.Collections.Security
{
    /// <summary>
    /// Represents the dictionary class which can be access control.
    /// </summary>
    /// <typeparam name="TKey">The type of key in the dictionary.</typeparam>
    /// <typeparam name="TValue">The type of value in the dictionary.</typeparam>
    public class DictionaryAccessControl<TKey, TValue> : IDictionaryAccessControl<TKey, TValue>
    {
        /// <summary>
        /// False until Lock runs, and no code here sets it back, so once locked the instance stays
        /// locked; while false, HasAccess allows every operation.
        /// </summary>
        private bool isLocked = false;

        /// <summary>
        /// Read-only views that OnItemsChanged keeps in the same order as items; each index in keys
        /// and values refers to the entry at that index in items.
        /// </summary>
        private KeyCollection<TKey> keys = null;
        private ValueCollection<TValue> values = null;
        private NotifyCollection<KeyValuePair<TKey, TValue>> items = null;

        /// <summary>
        /// Get whether the Dictionary object is locked.
        /// </summary>
        public bool IsLocked
        {
            get
            {
                return isLocked == true;
            }
        }

        /// <summary>
        /// The constructor overwrites this default with the caller's flags, so the value only
        /// matters after Lock.
        /// </summary>
        private CollectionAccess collectionAccess = CollectionAccess.Read;
        /// <summary>
        /// Guards only the unlocked-to-locked switch in Lock; other members do not take this lock.
        /// </summary>
        private object syncRoot = new object();

        /// <summary>
        /// Initialize the new instance of Dictionary class.
        /// </summary>
        /// <param name="access">The access flags.</param>
        public DictionaryAccessControl(CollectionAccess access)
        {
            // The mirrors must exist and the change handler must be attached before any entry is
            // added, or keys and values would miss the first additions.
            Initialize();

            collectionAccess = access;
        }

        /// <summary>
        /// Lock the Dictionary object, and only can not update the object.
        /// </summary>
        public void Lock()
        {
            // Set only by the call that actually flips the flag, so a second Lock call leaves the
            // entries untouched.
            bool success = false;

            lock (syncRoot)
            {
                if (isLocked == false)
                {
                    isLocked = true;
                    success = true;
                }
            }

            if (success)
            {
                KeyValuePair<TKey, TValue> item = null;

                // Runs outside syncRoot and after isLocked is true, so each entry is re-stamped
                // from the locked rules; for example, with flags Read|Add each entry ends with
                // Read and without Write.
                foreach (KeyValuePair<TKey, TValue> kv in items)
                {
                    item = kv;
                    // The entries are objects (they can be null), so changing Access through the
                    // local copy changes the entry stored in items.
                    UpdateItemAccess(ref item);
                }
            }
        }

        /// <summary>
        /// Creates the three lists and subscribes the handler; called only from the constructor.
        /// </summary>
        private void Initialize()
        {
            keys = new KeyCollection<TKey>();
            values = new ValueCollection<TValue>();
            items = new NotifyCollection<KeyValuePair<TKey, TValue>>();

            items.CollectionChanged += new NotifyCollectionChangedEventHandler(OnItemsChanged);
        }

        /// <summary>
        /// Mirrors entry-list changes into keys and values at the index reported by the event; any
        /// other action leaves the views unchanged.
        /// </summary>
        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Locks the key view object itself, so two handler runs cannot interleave their key
            // and value updates.
            lock (keys)
            {
                System.Collections.IList oldItems = e.OldItems;
                System.Collections.IList newItems = e.NewItems;

                // Copies only newItems[0] into the mirrors, using NewStartingIndex so the key and
                // value land at the same position as the entry.
                if ((e.Action == NotifyCollectionChangedAction.Add) && (newItems != null) && (newItems.Count > 0))
                {
                    keys.InsertProtectedKey(e.NewStartingIndex, ((KeyValuePair<TKey, TValue>)newItems[0]).Key);
                    values.InsertProtectedValue(e.NewStartingIndex, ((KeyValuePair<TKey, TValue>)newItems[0]).Value);
                }
                else if ((e.Action == NotifyCollectionChangedAction.Remove) && (oldItems != null) && (oldItems.Count > 0))
                {
                    // Removes by OldStartingIndex rather than by value, which keeps the mirrors
                    // aligned even when two entries hold equal values.
                    keys.RemoveProtectedKey(e.OldStartingIndex);
                    values.RemoveProtectedValue(e.OldStartingIndex);
                }
                else if (e.Action == NotifyCollectionChangedAction.Clear)
                {
                    // Clear empties both views together.
                    keys.ClearProtecteKeys();
                    values.ClearProtectedValues();
                }
            }
        }

        /// <summary>
        /// Unlocked: always true. Locked: true only if the requested flag bit is set; for example,
        /// flags Read|Change (1|4 = 5) and a request for Add (256) give 5 &amp; 256 = 0, so false.
        /// </summary>
        private bool HasAccess(CollectionAccess access)
        {
            if (isLocked == false)
                return true;

            if ((collectionAccess & access) > 0)
                return true;

            return false;
        }

        /// <summary>
        /// Rebuilds Access from scratch: starts at NoAccess, then adds Read and Write according to
        /// HasAccess. Before Lock both checks pass, so new entries get Read and Write; after Lock
        /// they follow the flags. A null entry is skipped.
        /// </summary>
        private void UpdateItemAccess(ref KeyValuePair<TKey, TValue> item)
        {
            if (item == null)
                return;

            item.Access = ItemAccess.NoAccess;

            if (HasAccess(CollectionAccess.Read))
                item.Access |= ItemAccess.Read;
            else
                item.Access &= ~((ItemAccess)CollectionAccess.Read);

            if (HasAccess(CollectionAccess.Change))
                item.Access |= ItemAccess.Write;
            else
                item.Access &= ~ItemAccess.Write;
        }

        /// <summary>
        /// Linear scan that calls Equals on each stored key, returning the first match or null when
        /// the key is absent or the list is empty.
        /// </summary>
        private KeyValuePair<TKey, TValue> FindItem(TKey key)
        {
            KeyValuePair<TKey, TValue> item = null;

            foreach (KeyValuePair<TKey, TValue> kv in items)
            {
                if (kv.Key.Equals(key))
                {
                    item = kv;
                    break;
                }
            }

            return item;
        }

        #region IDictionaryAccessControl<TKey,TValue> 成员

        public CollectionAccess CollectionAccess
        {
            get { return collectionAccess; }
        }

        /// <summary>
        /// Unlike the dictionary convention of KeyNotFoundException, a missing key here throws
        /// IndexOutOfRangeException for both get and set, and the set cannot add a new key.
        /// </summary>
        public TValue this[TKey key]
        {
            get
            {
                // The access check comes before the lookup, so a locked dictionary without Read
                // throws AccessViolationException even for a missing key.
                if (HasAccess(CollectionAccess.Read) == false)
                    throw new AccessViolationException("This operation requires Read accesss.");

                KeyValuePair<TKey, TValue> item = FindItem(key);
                if (item == null)
                    throw new IndexOutOfRangeException("The specified key does not exist.");

                return item.Value;
            }
            set
            {
                // Needs Change, not Add, because this setter only replaces the value of an
                // existing key.
                if (HasAccess(CollectionAccess.Change) == false)
                    throw new AccessViolationException("This operation requires Change accesss.");

                KeyValuePair<TKey, TValue> item = FindItem(key);
                if (item == null)
                    throw new IndexOutOfRangeException("The specified key does not exist.");

                item.Value = value;

                // The entry is changed in place, which raises no change event, so the value view
                // is set here at the entry's index.
                int index = items.IndexOf(item);
                // Remove then insert at the same index swaps the value without shifting
                // neighbours; for an entry at index 2 the count stays the same and position 2
                // holds the new value.
                values.RemoveProtectedValue(index);
                values.InsertProtectedValue(index, value);
            }
        }

        public System.Collections.Generic.ICollection<TKey> Keys
        {
            get { return keys; }
        }

        public System.Collections.Generic.ICollection<TValue> Values
        {
            get { return values; }
        }

        /// <summary>
        /// Entries start with NoAccess; the explicit Add below recomputes Access before storing
        /// them.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            KeyValuePair<TKey, TValue> item = new KeyValuePair<TKey, TValue>(ItemAccess.NoAccess, key, value);
            ((System.Collections.Generic.ICollection<KeyValuePair<TKey, TValue>>)this).Add(item);
        }

        /// <summary>
        /// Checks no access flag, so it answers in any lock state.
        /// </summary>
        public bool ContainsKey(TKey key)
        {
            KeyValuePair<TKey, TValue> item = FindItem(key);
            return item != null;
        }

        /// <summary>
        /// Returns false for a missing key before any access check; only an existing key reaches
        /// the explicit Remove, which requires Remove access.
        /// </summary>
        public bool Remove(TKey key)
        {
            KeyValuePair<TKey, TValue> item = FindItem(key);
            return item != null && ((System.Collections.Generic.ICollection<KeyValuePair<TKey, TValue>>)this).Remove(item);
        }

        /// <summary>
        /// A locked dictionary without Read throws rather than returning false; a missing key
        /// returns false with value set to default(TValue).
        /// </summary>
        public bool TryGetValue(TKey key, out TValue value)
        {
            if (HasAccess(CollectionAccess.Read) == false)
                throw new AccessViolationException("This operation requires Read accesss.");

            bool success = false;

            KeyValuePair<TKey, TValue> item = FindItem(key);
            if (item != null)
            {
                success = true;
                value = item.Value;
            }
            else
                value = default(TValue);

            return success;
        }

        #endregion

        #region ICollection<KeyValuePair<TKey,TValue>> 成员

        /// <summary>
        /// Order matters: access check, then duplicate-key check, then stamping Access, then adding
        /// to items, which raises the event that inserts the key and value into the mirrors.
        /// </summary>
        void System.Collections.Generic.ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
        {
            if (HasAccess(CollectionAccess.Add) == false)
                throw new AccessViolationException("This operation requires Add accesss.");

            // Duplicates are rejected here by key equality, because InsertProtectedKey itself
            // accepts duplicates.
            if (FindItem(item.Key) != null)
                throw new ArgumentException("The specified key already exists.", "item");

            UpdateItemAccess(ref item);
            items.Add(item);
        }

        /// <summary>
        /// Requires the Clear flag only; the Remove flag is not consulted.
        /// </summary>
        public void Clear()
        {
            if (HasAccess(CollectionAccess.Clear) == false)
                throw new AccessViolationException("This operation requires Clear accesss.");

            // Raises a Clear on items, which also empties the key and value views.
            items.Clear();
        }

        /// <summary>
        /// Delegates to items.Contains with the entry object, not with a key lookup.
        /// </summary>
        bool System.Collections.Generic.ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            if (HasAccess(CollectionAccess.Read) == false)
                throw new AccessViolationException("This operation requires Read accesss.");

            return items.Contains(item);
        }

        /// <summary>
        /// Copies entries in list order, which matches the order of Keys and Values.
        /// </summary>
        void System.Collections.Generic.ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            if (HasAccess(CollectionAccess.Read) == false)
                throw new AccessViolationException("This operation requires Read accesss.");

            items.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Reads the entry list directly and needs no access flag.
        /// </summary>
        public int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// True only when the flags equal exactly Read; Read|Change, or None, give false. The lock
        /// state is not consulted.
        /// </summary>
        bool System.Collections.Generic.ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly
        {
            get { return this.collectionAccess == CollectionAccess.Read; }
        }

        /// <summary>
        /// Requires Remove access; the removal event then drops the key and value at the same
        /// index.
        /// </summary>
        bool System.Collections.Generic.ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            if (HasAccess(CollectionAccess.Remove) == false)
                throw new AccessViolationException("This operation requires Remove accesss.");

            return items.Remove(item);
        }

        #endregion

        #region IEnumerable<KeyValuePair<TKey,TValue>> 成员

        /// <summary>
        /// The Read check happens when the enumerator is requested, not on each step.
        /// </summary>
        public System.Collections.Generic.IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            if (HasAccess(CollectionAccess.Read) == false)
                throw new AccessViolationException("This operation requires Read accesss.");

            return ((System.Collections.Generic.IEnumerable<KeyValuePair<TKey, TValue>>)items).GetEnumerator();
        }

        #endregion

        #region IEnumerable 成员

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            if (HasAccess(CollectionAccess.Read) == false)
                throw new AccessViolationException("This operation requires Read accesss.");

            return ((System.Collections.IEnumerable)items).GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Represents the collection of values which is protected from undesigned modifying.
        /// </summary>
        /// <typeparam name="T2">The type of value in the collction.</typeparam>
        public sealed class ValueCollection<T2> : System.Collections.Generic.ICollection<T2>
        {
            private System.Collections.Generic.List<T2> items = new System.Collections.Generic.List<T2>();

            internal ValueCollection()
            {
                this.items = new System.Collections.Generic.List<T2>();
            }

            internal void AddProtectedValue(T2 item)
            {
                this.items.Add(item);
            }

            internal void ClearProtectedValues()
            {
                this.items.Clear();
            }

            internal void InsertProtectedValue(int index, T2 item)
            {
                this.items.Insert(index, item);
            }

            /// <summary>
            /// List.RemoveAt throws ArgumentOutOfRangeException for an index outside 0..Count-1;
            /// otherwise this returns true.
            /// </summary>
            internal bool RemoveProtectedValue(int index)
            {
                this.items.RemoveAt(index);

                return true;
            }

            internal bool RemoveProtectedValue(T2 item)
            {
                return this.items.Remove(item);
            }

            #region ICollection<TValue> 成员

            void System.Collections.Generic.ICollection<T2>.Add(T2 item)
            {
                throw new NotSupportedException("As protected collection, you cannot modify items in the collection.");
            }

            void System.Collections.Generic.ICollection<T2>.Clear()
            {
                throw new NotSupportedException("As protected collection, you cannot modify items in the collection.");
            }

            bool System.Collections.Generic.ICollection<T2>.Contains(T2 item)
            {
                return this.items.Contains(item);
            }

            void System.Collections.Generic.ICollection<T2>.CopyTo(T2[] array, int arrayIndex)
            {
                this.items.CopyTo(array, arrayIndex);
            }

            int System.Collections.Generic.ICollection<T2>.Count
            {
                get { return this.items.Count; }
            }

            bool System.Collections.Generic.ICollection<T2>.IsReadOnly
            {
                get { return true; }
            }

            bool System.Collections.Generic.ICollection<T2>.Remove(T2 item)
            {
                throw new NotSupportedException("As protected collection, you cannot modify items in the collection.");
            }

            #endregion

            #region IEnumerable<TValue> 成员

            System.Collections.Generic.IEnumerator<T2> System.Collections.Generic.IEnumerable<T2>.GetEnumerator()
            {
                return this.items.GetEnumerator();
            }

            #endregion

            #region IEnumerable 成员

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return this.items.GetEnumerator();
            }

            #endregion
        }

        /// <summary>
        /// Represents the collection of keys which is protected from undesigned modifying.
        /// </summary>
        /// <typeparam name="T2">The type of key in the collection.</typeparam>
        public sealed class KeyCollection<T2> : System.Collections.Generic.ICollection<T2>
        {
            /// <summary>
            /// Stays false while the constructor runs and is set to true before it returns, which
            /// turns on the duplicate check in AddProtectedKey.
            /// </summary>
            internal bool IsKeyCollectionInitialized
            {
                get;
                set;
            }

            private System.Collections.Generic.List<T2> items = null;

            internal KeyCollection()
            {
                this.IsKeyCollectionInitialized = false;
                this.items = new System.Collections.Generic.List<T2>();
                this.IsKeyCollectionInitialized = true;
            }

            /// <summary>
            /// Inserts without a duplicate check; the dictionary's explicit Add rejects an existing
            /// key before an insert reaches here.
            /// </summary>
            internal void InsertProtectedKey(int index, T2 item)
            {
                this.items.Insert(index, item);
            }

            internal void AddProtectedKey(T2 item)
            {
                // Once initialized, adding a key already in the list throws ArgumentException
                // instead of storing a duplicate.
                if ((this.IsKeyCollectionInitialized) && (((System.Collections.Generic.ICollection<T2>)this).Contains(item)))
                    throw new ArgumentException("the value already exists in the collection.", "item");

                this.items.Add(item);
            }

            internal void ClearProtecteKeys()
            {
                this.items.Clear();
            }

            /// <summary>
            /// Like the value view, returns true or throws ArgumentOutOfRangeException from
            /// List.RemoveAt for an index outside the list.
            /// </summary>
            internal bool RemoveProtectedKey(int index)
            {
                this.items.RemoveAt(index);
                return true;
            }

            internal bool RemoveProtectedKey(T2 item)
            {
                return this.items.Remove(item);
            }

            #region ICollection<TKey> 成员

            void System.Collections.Generic.ICollection<T2>.Add(T2 item)
            {
                throw new NotSupportedException("As protected collection, you cannot modify items in the collection.");
            }

            void System.Collections.Generic.ICollection<T2>.Clear()
            {
                throw new NotSupportedException("As protected collection, you cannot modify items in the collection.");
            }

            bool System.Collections.Generic.ICollection<T2>.Contains(T2 item)
            {
                return this.items.Contains(item);
            }

            void System.Collections.Generic.ICollection<T2>.CopyTo(T2[] array, int arrayIndex)
            {
                this.items.CopyTo(array, arrayIndex);
            }

            int System.Collections.Generic.ICollection<T2>.Count
            {
                get { return this.items.Count; }
            }

            bool System.Collections.Generic.ICollection<T2>.IsReadOnly
            {
                get { return true; }
            }

            bool System.Collections.Generic.ICollection<T2>.Remove(T2 item)
            {
                throw new NotSupportedException("As protected collection, you cannot modify items in the collection.");
            }

            #endregion

            #region IEnumerable<TKey> 成员

            System.Collections.Generic.IEnumerator<T2> System.Collections.Generic.IEnumerable<T2>.GetEnumerator()
            {
                return this.items.GetEnumerator();
            }

            #endregion

            #region IEnumerable 成员

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return this.items.GetEnumerator();
            }

            #endregion
        }
    }
}
