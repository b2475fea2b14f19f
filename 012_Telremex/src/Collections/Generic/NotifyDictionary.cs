using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Telremex.Collections.Generic
{
    /// <summary>
    /// Wraps Dictionary and raises CollectionChanged on add, replace, remove and clear. Reported
    /// indexes come from the inner dictionary's enumeration order.
    /// </summary>
    [DebuggerDisplay("Count = {Count}")]
    [Serializable]
    [ComVisible(false)]
    public class NotifyDictionary<TKey, TValue> : IDictionary<TKey, TValue>, ICollection<KeyValuePair<TKey, TValue>>, IEnumerable<KeyValuePair<TKey, TValue>>, IEnumerable, INotifyCollectionChanged
    {
        private Dictionary<TKey, TValue> m_dictionary;
        private NotifyCollectionChangedEventHandler m_eventHandler;

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            // Lock-free subscribe: combine with the handler read earlier and publish only if the
            // field still holds it; if another thread changed it meanwhile, retry with the value
            // CompareExchange returned.
            add { NotifyCollectionChangedEventHandler handler; NotifyCollectionChangedEventHandler oldHandler = m_eventHandler; do { handler = oldHandler; NotifyCollectionChangedEventHandler newHandler = (NotifyCollectionChangedEventHandler)Delegate.Combine(handler, value); oldHandler = System.Threading.Interlocked.CompareExchange<NotifyCollectionChangedEventHandler>(ref m_eventHandler, newHandler, handler); } while (oldHandler != handler); }
            // Same compare-and-retry loop as add, so concurrent unsubscribes never lose each
            // other's changes.
            remove { NotifyCollectionChangedEventHandler handler; NotifyCollectionChangedEventHandler oldHandler = m_eventHandler; do { handler = oldHandler; NotifyCollectionChangedEventHandler newHandler = (NotifyCollectionChangedEventHandler)Delegate.Remove(handler, value); oldHandler = System.Threading.Interlocked.CompareExchange<NotifyCollectionChangedEventHandler>(ref m_eventHandler, newHandler, handler); } while (oldHandler != handler); }
        }

        public NotifyDictionary()
        {
            m_dictionary = new Dictionary<TKey, TValue>();
        }
        /// <summary>
        /// Получает индекс указанного ключа.
        /// </summary>
        /// <param name="key">Ключ, который ищется.</param>
        /// <returns>Зарегистрированный номер ключа или -1.</returns>
        public virtual int IndexOf(TKey key)
        {
            // Position in the key enumeration order of the inner dictionary, which can shift after
            // removals and re-adds. An O(n) scan; -1 means the key is absent.
            int indexOf = -1;
            int index = 0;
            foreach (TKey item in m_dictionary.Keys)
            {
                // Calls Equals on each stored key, so a null key argument returns -1; it uses
                // object.Equals rather than the dictionary's comparer.
                if (item.Equals(key))
                    indexOf = index;
                index++;
            }
            return indexOf;
        }
        /// <summary>
        /// Получает элемент по ключевому значению.
        /// </summary>
        /// <param name="key">Ключ в словаре, содержащий пару ключ-значение.</param>
        /// <returns>Нулабельный объект элемента.</returns>
        public virtual KeyValuePair<TKey, TValue>? Find(TKey key)
        {
            // Linear scan returning a copy of the stored pair, or null when no key matches; a
            // nullable struct lets callers tell "absent" apart from a default pair.
            foreach (KeyValuePair<TKey, TValue> item in m_dictionary)
            {
                if (item.Key.Equals(key))
                    return item;
            }
            return null;
        }
        /// <summary>
        /// Возвращает значение элемента с указанным ключом.
        /// </summary>
        /// <param name="key">Искомое значение.</param>
        /// <returns>Возвращаемое значение.</returns>
        protected virtual TValue GetValue(TKey key)
        {
            return m_dictionary[key];
        }
        /// <summary>
        /// Устанавливает значение элемента с указанным ключом.
        /// </summary>
        /// <param name="key">Ключ элемента.</param>
        /// <param name="value">Устанавливаемое значение.</param>
        protected virtual void SetValue(TKey key, TValue value)
        {
            // IndexOf runs before the write so the Replace event can report the item's position;
            // an unknown key throws here, so the indexer setter never adds.
            int index = IndexOf(key);
            if (index < 0)
                throw new IndexOutOfRangeException("Не найден элемент с заданным ключом.");
            // Assigning a value equal to the current one changes nothing and raises no event.
            if (!EqualityComparer<TValue>.Default.Equals(m_dictionary[key], value))
            {
                // The old pair is captured before the overwrite; the Replace event carries both
                // old and new pairs at the same index.
                KeyValuePair<TKey, TValue> oldItem = new KeyValuePair<TKey, TValue>(key, m_dictionary[key]);
                m_dictionary[key] = value;
                KeyValuePair<TKey, TValue> newItem = new KeyValuePair<TKey, TValue>(key, value);
                KeyValuePair<TKey, TValue>[] oldItems = { oldItem };
                KeyValuePair<TKey, TValue>[] newItems = { newItem };
                NotifyCollectionChangedEventArgs eventArgs = new NotifyCollectionChangedEventArgs();
                eventArgs.Action = NotifyCollectionChangedAction.Replace;
                eventArgs.NewItems = ArrayList.ReadOnly(newItems);
                eventArgs.NewStartingIndex = index;
                eventArgs.OldItems = ArrayList.ReadOnly(oldItems);
                eventArgs.OldStartingIndex = index;
                // Reads the field twice, so a handler removed on another thread between the check
                // and the call can leave it null.
                if (m_eventHandler != null)
                    m_eventHandler(this, eventArgs);
            }
        }
        #region Реализация интерфейса IDictionary
        /// <summary>
        /// Вызывает событие добавления.
        /// </summary>
        /// <param name="key">Добавляемый ключ с типом TKey.</param>
        /// <param name="value">Добавляемое значение с типом TValue.</param>
        public virtual void Add(TKey key, TValue value)
        {
            KeyValuePair<TKey, TValue> item = new KeyValuePair<TKey, TValue>(key, value);
            // Routes through the pair overload so every addition raises the Add event.
            Add(item);
        }
        /// <summary>
        /// Содержит ли указанный ключ.
        /// </summary>
        /// <param name="key">Проверяемый ключ с типом TKey.</param>
        /// <returns>true или false.</returns>
        public virtual bool ContainsKey(TKey key)
        {
            return m_dictionary.ContainsKey(key);
        }
        /// <summary>
        /// Получает ICollection содержащий ключи IDictionary.
        /// </summary>
        /// <value>Возвращает типа TKey.</value>
        public ICollection<TKey> Keys
        {
            get
            {
                return m_dictionary.Keys;
            }
        }
        /// <summary>
        /// Удаляет элемент с указанным ключом типа TKey.
        /// </summary>
        /// <param name="key">Удаляемый ключь типа TKey.</param>
        public virtual bool Remove(TKey key)
        {
            // Only the key matters; the pair overload looks the item up by key and ignores this
            // default value.
            KeyValuePair<TKey, TValue> item = new KeyValuePair<TKey, TValue>(key, default(TValue));
            return ((ICollection<KeyValuePair<TKey, TValue>>)this).Remove(item);
        }
        /// <summary>
        /// Получает значение, связанное с указанным ключом.
        /// </summary>
        /// <param name="key">Ключ, значение которого получается.</param>
        /// <param name="value">Когда этот метод возвращается, содержит значение, связанное с указаным ключом, если этот ключ был найден, иначе содержит значение по-умолчанию для типа TValue параметра value.</param>
        public virtual bool TryGetValue(TKey key, out TValue value)
        {
            return m_dictionary.TryGetValue(key, out value);
        }
        /// <summary>
        /// Получает ICollection, содержащий значения IDictionary.
        /// </summary>
        /// <value>Возвращает ICollection с типом TValue.</value>
        public ICollection<TValue> Values
        {
            get
            {
                return m_dictionary.Values;
            }
        }
        /// <summary>
        /// Получает или задает значение элемента с указанным ключом.
        /// </summary>
        /// <param name="key">Устанавливаемый ключ.</param>
        /// <value>Возвращает или задает значение типа TValue.</value>
        public TValue this[TKey key]
        {
            get
            {
                // Goes through the virtual GetValue, so a missing key throws KeyNotFoundException
                // from the inner dictionary.
                return GetValue(key);
            }
            set
            {
                // Setting never inserts; it only replaces an existing key and raises Replace.
                SetValue(key, value);
            }
        }
        #endregion
        #region Реализация интерфейса ICollection
        /// <summary>
        /// Вызывает событие добавления.
        /// </summary>
        /// <param name="item">Добавляемый элемент типа KeyValuePair.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void Add(KeyValuePair<TKey, TValue> item)
        {
            // Explicit duplicate check before any event data is built, so a failed add raises
            // nothing.
            if (m_dictionary.ContainsKey(item.Key))
                throw new ArgumentException("Это имя ключа уже используется в словаре.");
            int index = -1;
            KeyValuePair<TKey, TValue>[] newItems = { item };
            NotifyCollectionChangedEventArgs eventArgs = new NotifyCollectionChangedEventArgs();
            m_dictionary.Add(item.Key, item.Value);
            // The index is taken after insertion because the new key's place in enumeration order
            // is known only then, e.g. after a removal it may fill the freed slot instead of going
            // last.
            index = IndexOf(item.Key);
            eventArgs.Action = NotifyCollectionChangedAction.Add;
            eventArgs.NewItems = ArrayList.ReadOnly(newItems);
            eventArgs.NewStartingIndex = index;
            eventArgs.OldItems = null;
            eventArgs.OldStartingIndex = -1;
            if (m_eventHandler != null)
                m_eventHandler(this, eventArgs);
        }
        /// <summary>
        /// Вызывает событие очистки.
        /// </summary>
        public void Clear()
        {
            NotifyCollectionChangedEventArgs eventArgs = new NotifyCollectionChangedEventArgs();
            // Snapshots the contents before clearing so the Clear event can list the removed
            // pairs.
            KeyValuePair<TKey, TValue>[] oldItems = new KeyValuePair<TKey, TValue>[m_dictionary.Count];
            ((ICollection<KeyValuePair<TKey, TValue>>)m_dictionary).CopyTo(oldItems, 0);
            m_dictionary.Clear();
            eventArgs.Action = NotifyCollectionChangedAction.Clear;
            eventArgs.NewItems = null;
            eventArgs.NewStartingIndex = -1;
            // With items, OldItems holds them all starting at 0; clearing an empty dictionary
            // still raises Clear but with no old items and index -1.
            if (oldItems.Length > 0)
            {
                eventArgs.OldItems = ArrayList.ReadOnly(oldItems);
                eventArgs.OldStartingIndex = 0;
            }
            else
            {
                eventArgs.OldItems = null;
                eventArgs.OldStartingIndex = -1;
            }
            if (m_eventHandler != null)
                m_eventHandler(this, eventArgs);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>)m_dictionary).Contains(item);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)m_dictionary).CopyTo(array, arrayIndex);
        }
        /// <summary>
        /// Получает количество пар ключ-значение.
        /// </summary>
        /// <value>Количество типа Int32.</value>
        public int Count
        {
            get
            {
                return m_dictionary.Count;
            }
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly
        {
            get
            {
                return ((ICollection<KeyValuePair<TKey, TValue>>)m_dictionary).IsReadOnly;
            }
        }
        /// <summary>
        /// Вызывает событие удаления элемента. 
        /// </summary>
        /// <param name="item">Удаляемый элемент типа KeyValuePair.</param>
        /// <returns>True или false.</returns>
        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            // Finds the stored pair by key only, so the value passed in is not compared and any
            // pair with a matching key is removed.
            KeyValuePair<TKey, TValue>? foundItem = Find(item.Key);
            if (!foundItem.HasValue)
                return false;
            // The position is read before removal, since it cannot be computed once the key is
            // gone.
            int index = IndexOf(item.Key);
            if (index >= 0 && m_dictionary.Remove(item.Key))
            {
                // The event arguments are built only when someone is subscribed.
                if (m_eventHandler != null)
                {
                    KeyValuePair<TKey, TValue>[] oldItems = { (KeyValuePair<TKey, TValue>)foundItem };
                    NotifyCollectionChangedEventArgs eventArgs = new NotifyCollectionChangedEventArgs();
                    eventArgs.Action = NotifyCollectionChangedAction.Remove;
                    eventArgs.NewItems = null;
                    eventArgs.NewStartingIndex = -1;
                    eventArgs.OldItems = ArrayList.ReadOnly(oldItems);
                    eventArgs.OldStartingIndex = index;
                    m_eventHandler(this, eventArgs);
                }
                return true;
            }
            return false;
        }
        #endregion
        #region Реализация интерфейса IEnumerable
        /// <summary>
        /// Получает IEnumerator, предоставляющий итерацию по элементам IDictionary.
        /// </summary>
        /// <returns>Возвращемое значение типа IEnumerator.</returns>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<TKey, TValue>>)m_dictionary).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)m_dictionary).GetEnumerator();
        }
        #endregion
    }
}
