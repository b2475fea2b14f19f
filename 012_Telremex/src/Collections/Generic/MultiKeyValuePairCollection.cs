using System;
using System.Collections.Generic;

namespace Telremex.Collections.Generic
{
    /// <summary>
    /// Stores key/value pairs; each pair's own Key is its key in the base keyed collection.
    /// </summary>
    [Serializable()]
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    [System.Diagnostics.DebuggerDisplayAttribute("Count = {Count}")]
    public class MultiKeyValuePairCollection<TKey, TValue> : MultiKeyedCollection<TKey, KeyValuePair<TKey, TValue>>
    {
        public MultiKeyValuePairCollection()
            : base()
        {
        }
        public MultiKeyValuePairCollection(IEqualityComparer<TKey> comparer)
            : base(comparer)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="MultiKeyValuePairCollection{TKey, TValue}"/> 
        /// class that uses the specified <see cref="IEqualityComparer&lt;T&gt;"/> and has the specified initial 
        /// dictionary creation threshold.
        /// </summary>
        /// <param name="comparer"><para>
        /// The <see cref="IEqualityComparer&lt;T&gt;"/> implementation to use when comparing keys, or 
        /// <see langword="null"/> to use the default <see cref="EqualityComparer&lt;T&gt;"/> for the type of the key.  
        /// </para></param>
        /// <param name="dictionaryCreationThreshold"><para>The list count above which the item association dictionary is created.</para></param>
        public MultiKeyValuePairCollection(
            IEqualityComparer<TKey> comparer,
            int dictionaryCreationThreshold)
            : base(comparer, dictionaryCreationThreshold)
        {
        }

        /// <summary>
        /// Wraps the key and value in one pair, so the stored key always matches the pair's Key.
        /// </summary>
        public virtual void Add(TKey key, TValue value)
        {
            base.Add(new KeyValuePair<TKey, TValue>(key, value));
        }


        /// <summary>
        /// KeyValuePair is an immutable struct, so an item's key cannot change after it has been
        /// added.
        /// </summary>
        protected override TKey GetKeyForItem(KeyValuePair<TKey, TValue> item)
        {
            return item.Key;
        }

    }
}
