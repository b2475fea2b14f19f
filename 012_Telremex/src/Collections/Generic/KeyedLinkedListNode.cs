using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Telremex.Collections.Generic
{
    /// <summary>
    /// Represents a node in a System.Collections.Generic.KeyedLinkedList(Of TKey, TValue).
    /// </summary>
    [Serializable]
    public class KeyedLinkedListNode<Tkey, TValue>
    {

        private Tkey m_Key;
        private KeyedLinkedList<Tkey, TValue> m_List;
        private KeyedLinkedListNode<Tkey, TValue> m_Next;
        private KeyedLinkedListNode<Tkey, TValue> m_Previous;
        private TValue m_Value;

        /// <summary>
        /// Initializes a new instance of the System.Collections.Generic.KeyedLinkedListNode{TKey, TValue} class,
        ///     containing the specified value.
        /// </summary>
        /// <remarks>
        /// 新建节点是孤立节点，即Next和Previous都未指定。
        /// </remarks>
        /// <exception cref="ArgumentNullException">
        ///<paramref name="key"/> 为 <c>null</c> 。</exception>
        /// <param name="list">
        /// System.Collections.Generic.KeyedLinkedListNode{TKey, TValue}所属的System.Collections.Generic.KeyedLinkedList{TKey, TValue}.
        /// </param>
        /// <param name="key">
        /// 用于建立KeyedLinkedListNode的关键字。
        /// </param>
        /// <param name="value">
        /// 要与此 System.Collections.Generic.KeyedLinkedListNode{TKey, TValue}相关联的值。
        /// </param>
        public KeyedLinkedListNode(KeyedLinkedList<Tkey, TValue> list, Tkey key, TValue value)
        {
            // For a value-type key this comparison is always false, so only null reference keys
            // are rejected.
            if (key == null)
                throw new ArgumentNullException("key", ErrorMessages.ArgumentNull_Key);

            // The list is stored as given, and a null list is accepted. Next and Previous stay
            // null until the owning list links the node.
            m_List = list;
            m_Key = key;
            m_Value = value;
        }

        /// <summary>
        /// 获取键
        /// </summary>
        /// <value>
        /// 键。
        /// </value>
        /// <returns>
        /// 键。
        /// </returns>
        public Tkey Key
        {
            get { return m_Key; }
            // The internal setters mean only code in this assembly can rekey or relink a node;
            // outside callers can change only Value.
            internal set { m_Key = value; }
        }

        /// <summary>
        /// Gets the System.Collections.Generic.KeyedLinkedList{TKey, TValue}that the System.Collections.Generic.KeyedLinkedListNode{TKey, TValue}
        ///     belongs to.
        /// </summary>
        /// <value>
        /// 在System.Collections.Generic.KeyedLinkedListNode{TKey, TValue}中存储的System.Collections.Generic.KeyedLinkedListNode{TKey, TValue}，如果 System.Collections.Generic.KeyedLinkedListNode{TKey, TValue} 不属于 System.Collections.Generic.KeyedLinkedList{TKey, TValue} 的话，则为 null。
        /// </value>
        /// <returns>
        /// 在System.Collections.Generic.KeyedLinkedListNode{TKey, TValue}中存储的System.Collections.Generic.KeyedLinkedListNode{TKey, TValue}，如果 System.Collections.Generic.KeyedLinkedListNode{TKey, TValue} 不属于 System.Collections.Generic.KeyedLinkedList{TKey, TValue} 的话，则为 null。
        /// </returns>
        public KeyedLinkedList<Tkey, TValue> List
        {
            get { return m_List; }
        }

        /// <summary>
        /// Gets the next node in the System.Collections.Generic.KeyedLinkedList(Of TKey, TValue)
        /// </summary>
        /// <value>
        /// 下一个节点
        /// </value>
        /// <returns>
        /// 下一个节点
        /// </returns>
        public KeyedLinkedListNode<Tkey, TValue> Next
        {
            get { return m_Next; }
            internal set { m_Next = value; }
        }

        /// <summary>
        /// Gets the previous node in the System.Collections.Generic.KeyedLinkedList(Of TKey, TValue)
        /// </summary>
        /// <value>
        ///在 System.Collections.Generic.KeyedLinkedList{TKey, TValue}中的上一个节点。
        /// </value>
        /// <returns>
        ///在 System.Collections.Generic.KeyedLinkedList{TKey, TValue}中的上一个节点。
        /// </returns>
        public KeyedLinkedListNode<Tkey, TValue> Previous
        {
            get { return m_Previous; }
            internal set { m_Previous = value; }
        }

        /// <summary>
        /// Gets or sets the value stored in the System.Collections.Generic.KeyedLinkedListNode{TKey, TValue}.
        /// </summary>
        /// <value>
        /// 在System.Collections.Generic.KeyedLinkedListNode{TKey, TValue}中存储的TValue。
        /// </value>
        /// <returns>
        /// 在System.Collections.Generic.KeyedLinkedListNode{TKey, TValue}中存储的TValue。
        /// </returns>
        public TValue Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }


        ///<summary>Serves as a hash function for a particular type.</summary>
        ///<returns>A hash code for the current <see cref="T:System.Object"></see>.</returns>
        ///<filterpriority>2</filterpriority>
        public override int GetHashCode()
        {
            // Joins the decimal text of both hash codes and hashes that text. For example, a key
            // hash of 12 and a value hash of 345 give the string "12345".
            StringBuilder sb = new StringBuilder();
            // A null Value throws on GetHashCode and the exception is swallowed. The key part
            // appended before it is kept, so the result then depends on the key alone.
            try
            {
                sb.Append(Key.GetHashCode().ToString());
                sb.Append(Value.GetHashCode().ToString());
            }
            catch
            {}

            // The builder is empty only if Key.GetHashCode itself threw; the identity hash is used
            // then.
            if (sb.Length > 0)
                return sb.ToString().GetHashCode();

            return base.GetHashCode();
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"></see> is equal to the current <see cref="T:System.Object"></see>.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object"></see> to compare with the current <see cref="T:System.Object"></see>.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="T:System.Object"></see> is equal to the current <see cref="T:System.Object"></see>; otherwise, <c>false</c>.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public override bool Equals(object obj)
        {
            // Nodes compare by key and value only; the owning list and the Next/Previous links are
            // ignored. EqualityComparer handles a null Value.
            if (obj != null && obj is KeyedLinkedListNode<Tkey, TValue>)
            {
                return Key.Equals(((KeyedLinkedListNode<Tkey,TValue>)obj).Key) && EqualityComparer<TValue>.Default.Equals(Value, ((KeyedLinkedListNode<Tkey,TValue>)obj).Value);
            }

            // For any object that is not a node, this falls back to reference equality, which
            // yields false.
            return base.Equals(obj);
        }
    }
}
