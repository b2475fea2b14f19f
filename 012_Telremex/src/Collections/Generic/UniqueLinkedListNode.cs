using System;

namespace Telremex.Collections.Generic
{
    /// <summary>
    /// Represents a node in a Telremex.Collections.Generic.UniqueLinkedList{T}.
    /// </summary>
    [Serializable]
    public class UniqueLinkedListNode<T>
    {
        private UniqueLinkedList<T> m_List;
        private UniqueLinkedListNode<T> m_Next;
        private UniqueLinkedListNode<T> m_Previous;
        private T m_Value;

        /// <summary>
        /// Initializes a new node of <paramref name="list"/> holding <paramref name="value"/>;
        /// Next and Previous stay null until the list links the node.
        /// </summary>
        public UniqueLinkedListNode(UniqueLinkedList<T> list, T value)
        {
            m_List = list;
            m_Value = value;
        }

        /// <summary>
        /// Gets the list that the node belongs to.
        /// </summary>
        public UniqueLinkedList<T> List
        {
            get { return m_List; }
        }

        /// <summary>
        /// Gets the next node in the list.
        /// </summary>
        public UniqueLinkedListNode<T> Next
        {
            get { return m_Next; }
            internal set { m_Next = value; }
        }

        /// <summary>
        /// Gets the previous node in the list.
        /// </summary>
        public UniqueLinkedListNode<T> Previous
        {
            get { return m_Previous; }
            internal set { m_Previous = value; }
        }

        /// <summary>
        /// Gets the value stored in the node.
        /// </summary>
        public T Value
        {
            get { return m_Value; }
        }
    }
}
