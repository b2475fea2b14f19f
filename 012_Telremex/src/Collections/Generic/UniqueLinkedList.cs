using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace Telremex.Collections.Generic
{
    /// <summary>
    /// Linked list collection which prevents storing duplicate nodes
    /// </summary>
    [Serializable, DebuggerDisplay("Count = {Count}"), ComVisible(false)]
    public partial class UniqueLinkedList<T> : ICollection<T>
    {
        private bool isReadOnly = false;
        /// <summary>
        /// Holds every node currently in the list and is the source of Count and of all membership
        /// checks in the Move and Replace methods. It must gain and lose nodes in step with the
        /// links.
        /// </summary>
        List<UniqueLinkedListNode<T>> items = new List<UniqueLinkedListNode<T>>();
        private UniqueLinkedListNode<T> first;
        private UniqueLinkedListNode<T> last;

        /// <summary>
        /// First node of list.
        /// </summary>
        public UniqueLinkedListNode<T> First
        {
            get { return this.first; }
            internal set { this.first = value; }
        }

        /// <summary>
        /// Last node of list.
        /// </summary>
        public UniqueLinkedListNode<T> Last
        {
            get { return this.last; }
            internal set { this.last = value; }
        }

        /// <summary>
        /// All values of collection.
        /// </summary>
        public Collection<T> Values
        {
            get { return GetValues(); }
        }

        /// <summary>
        /// Adds new node after specified node in different collection which does not allow storing duplicates.
        /// </summary>
        /// <param name="node">Node after which new node must be placed.</param>
        /// <param name="newNode">New node.</param>
        public void AddAfter(UniqueLinkedListNode<T> node,
            UniqueLinkedListNode<T> newNode)
        {
            // Uniqueness is by value: a node is rejected if any stored node has an equal value,
            // whatever node object it is.
            if (Contains(newNode.Value))
            {
                throw new ArgumentException(
                    "New node cannot be added because it exists already in this collection.");
            }

            // The anchor is looked up by value, so a node from another list with an equal value
            // locates this list's node. Only the found node is relinked.
            UniqueLinkedListNode<T> listNode = Find(node.Value);
            UniqueLinkedListNode<T> n = null;

            if (listNode == null)
            {
                throw new IndexOutOfRangeException(
                    "The node with specified value does not exist in this collection.");
            }

            // The old successor is saved first, because the next call overwrites listNode.Next.
            // Without it the tail of the list would be lost.
            n = listNode.Next;
            InsertNodesBefore(listNode, newNode);

            if (n != null)
            {
                InsertNodesBefore(newNode, n);
            }
            else
            {
                // With no successor, the anchor was the tail, so the new node becomes Last.
                Last = newNode;
            }

            this.items.Add(newNode);
        }

        /// <summary>
        /// Adds new node with specified value after specified node in different collection which does not allow storing duplicates.
        /// </summary>
        /// <param name="node">Node after which new node must be placed.</param>
        /// <param name="value">The value of new node.</param>
        /// <returns>New node.</returns>
        public UniqueLinkedListNode<T> AddAfter(UniqueLinkedListNode<T> node, T value)
        {
            UniqueLinkedListNode<T> result = new UniqueLinkedListNode<T>(this, value);
            AddAfter(node, result);
            return result;
        }

        /// <summary>
        /// Adds new node before specified node in different collection which does not allow storing duplicates.
        /// </summary>
        /// <param name="node">Node before from which new node must be placed.</param>
        /// <param name="newNode">New node.</param>
        public void AddBefore(UniqueLinkedListNode<T> node,
            UniqueLinkedListNode<T> newNode)
        {
            if (Contains(newNode.Value))
            {
                throw new ArgumentException(
                    "New node cannot be added because it exists already in this collection.");
            }

            UniqueLinkedListNode<T> listNode = Find(node.Value);
            UniqueLinkedListNode<T> n = null;

            if (listNode == null)
            {
                throw new IndexOutOfRangeException(
                    "The node with specified value does not exist in this collection.");
            }

            // The predecessor is saved before relinking. A null predecessor means the anchor was
            // the head, so the new node becomes First.
            n = listNode.Previous;

            if (n != null)
            {
                InsertNodesBefore(n, newNode);
            }
            else
            {
                First = newNode;
            }

            InsertNodesBefore(newNode, listNode);

            this.items.Add(newNode);
        }

        /// <summary>
        /// Adds new node with specified value before specified node in different collection which does not allow storing duplicates.
        /// </summary>
        /// <param name="node">Node before from which new node must be placed.</param>
        /// <param name="value">The value of new node.</param>
        /// <returns>New node.</returns>
        public UniqueLinkedListNode<T> AddBefore(UniqueLinkedListNode<T> node, T value)
        {
            UniqueLinkedListNode<T> result = new UniqueLinkedListNode<T>(this, value);
            AddBefore(node, result);
            return result;
        }

        /// <summary>
        /// Adds new node at the first position in different collection which does not allow storing duplicates.
        /// </summary>
        /// <param name="node">The node which must be added first.</param>
        public void AddFirst(UniqueLinkedListNode<T> node)
        {
            if (Contains(node.Value))
            {
                throw new ArgumentException(
                    "New node cannot be added because it exists already in this collection.");
            }

            // The old head is read before First is overwritten. An empty list makes the node both
            // First and Last.
            UniqueLinkedListNode<T> n = First;
            First = node;

            if (n != null)
            {
                InsertNodesBefore(node, n);
            }
            else
            {
                Last = node;
            }

            this.items.Add(node);
        }

        /// <summary>
        /// Adds new node at the first position in different collection which does not allow storing duplicates.
        /// </summary>
        /// <param name="value">The value of new node.</param>
        /// <returns>New node.</returns>
        public UniqueLinkedListNode<T> AddFirst(T value)
        {
            UniqueLinkedListNode<T> result = new UniqueLinkedListNode<T>(this, value);
            AddFirst(result);
            return result;
        }

        /// <summary>
        /// Adds new node at the last position in different collection which does not allow storing duplicates.
        /// </summary>
        /// <param name="node">The node which must be added last.</param>
        public void AddLast(UniqueLinkedListNode<T> node)
        {
            if (Contains(node.Value))
            {
                throw new ArgumentException(
                    "New node cannot be added because it exists already in this collection.");
            }

            // On an empty list both First and Last end up as this node. Otherwise the node is
            // linked after the current tail.
            if (First == null)
            {
                First = node;
            }

            if (Last != null)
            {
                InsertNodesBefore(Last, node);
            }

            Last = node;

            this.items.Add(node);
        }

        /// <summary>
        /// Adds new node at the last position.
        /// </summary>
        /// <param name="value">The value of new node.</param>
        /// <returns>New node.</returns>
        public UniqueLinkedListNode<T> AddLast(T value)
        {
            UniqueLinkedListNode<T> result = new UniqueLinkedListNode<T>(this, value);
            AddLast(result);
            return result;
        }

        /// <summary>
        /// Moves node to the head of this collection.
        /// </summary>
        public bool MoveFirst(T value)
        {
            UniqueLinkedListNode<T> node = Find(value);
            return MoveFirst(node);
        }

        /// <summary>
        /// Moves node to the head of this collection.
        /// </summary>
        public bool MoveFirst(UniqueLinkedListNode<T> node)
        {
            // Membership is tested against the node list rather than by value. A node that is not
            // in this list makes the method return false without changes, and that includes a null
            // from a failed Find.
            bool result = this.items.Contains(node);

            if (result && !node.Equals(this.First))
            {
                UniqueLinkedListNode<T> prev = node.Previous;
                UniqueLinkedListNode<T> next = node.Next;

                // Closes the gap left by the node before moving it. Its own Previous and Next are
                // still intact, so they can be read here. prev is never null because the node is
                // not First.
                InsertNodesBefore(prev, next);

                if (node.Equals(this.Last))
                {
                    this.Last = prev;
                }

                // Clears the node's Previous so it becomes the head, then links it in front of the
                // old First. This works only because First has not been reassigned yet.
                InsertNodesBefore(null, node);
                InsertNodesBefore(node, this.First);

                this.First = node;
            }

            return result;
        }

        /// <summary>
        /// Moves node to the end of this collection.
        /// </summary>
        public bool MoveLast(T value)
        {
            UniqueLinkedListNode<T> node = Find(value);
            return MoveLast(node);
        }

        /// <summary>
        /// Moves node to the end of this collection.
        /// </summary>
        public bool MoveLast(UniqueLinkedListNode<T> node)
        {
            bool result = this.items.Contains(node);

            if (result && !node.Equals(this.Last))
            {
                UniqueLinkedListNode<T> prev = node.Previous;
                UniqueLinkedListNode<T> next = node.Next;

                // Unlinks the node by joining its neighbours. next is never null because the node
                // is not Last. The node is then appended after the current Last and its Next is
                // cleared.
                InsertNodesBefore(prev, next);

                if (node.Equals(this.First))
                {
                    this.First = next;
                }

                InsertNodesBefore(this.Last, node);
                InsertNodesBefore(node, null);

                this.Last = node;
            }

            return result;
        }

        /// <summary>
        /// Swaps order of nodes with specified values.
        /// </summary>
        public bool MoveBetween(T firstValue, T secondValue)
        {
            UniqueLinkedListNode<T> firstNode;
            UniqueLinkedListNode<T> secondNode;

            firstNode = Find(firstValue);
            secondNode = Find(secondValue);

            return MoveBetween(firstNode, secondNode);
        }

        /// <summary>
        /// Swaps order of specified nodes.
        /// </summary>
        public bool MoveBetween(UniqueLinkedListNode<T> firstNode, UniqueLinkedListNode<T> secondNode)
        {
            // Both nodes must be stored in this list. Otherwise false is returned and nothing is
            // relinked.
            bool result = this.items.Contains(firstNode) 
                && this.items.Contains(secondNode);

            if (result)
            {
                UniqueLinkedListNode<T> firstNodeParentPrevious = firstNode.Previous;
                UniqueLinkedListNode<T> firstNodeParentNext = firstNode.Next;
                UniqueLinkedListNode<T> secondNodeParentPrevious = secondNode.Previous;
                UniqueLinkedListNode<T> secondNodeParentNext = secondNode.Next;

                // When firstNode sits directly before secondNode, each one's saved neighbour is
                // the other node. Replacing them with the nodes themselves makes the four links
                // below produce prev, second, first, next. For example, with A F S B the result is
                // A S F B instead of a cycle.
                if (secondNode.Equals(firstNodeParentNext) && firstNode.Equals(secondNodeParentPrevious))
                {
                    firstNodeParentNext = firstNode;
                    secondNodeParentPrevious = secondNode;
                }
                else if (firstNode.Equals(secondNodeParentNext) && secondNode.Equals(firstNodeParentPrevious))
                {
                    secondNodeParentNext = secondNode;
                    firstNodeParentPrevious = firstNode;
                }

                // The swap is four relinks: firstNode moves into secondNode's old neighbourhood,
                // then secondNode into firstNode's. All neighbours were saved above, before any
                // pointer is overwritten.
                InsertNodesBefore(secondNodeParentPrevious, firstNode);
                InsertNodesBefore(firstNode, secondNodeParentNext);

                InsertNodesBefore(firstNodeParentPrevious, secondNode);
                InsertNodesBefore(secondNode, firstNodeParentNext);

                // First and Last are fixed after relinking and only by identity. A node that was
                // the head or tail hands that role to its swap partner.
                if (this.First.Equals(firstNode))
                {
                    this.First = secondNode;
                }
                else if (this.First.Equals(secondNode))
                {
                    this.First = firstNode;
                }

                if (this.Last.Equals(firstNode))
                {
                    this.Last = secondNode;
                }
                else if (this.Last.Equals(secondNode))
                {
                    this.Last = firstNode;
                }
            }

            return result;
        }

        /// <summary>
        /// Moves one node after another.
        /// </summary>
        public bool MoveAfter(T anchValue, T moveValue)
        {
            UniqueLinkedListNode<T> anchNode;
            UniqueLinkedListNode<T> moveNode;

            anchNode = Find(anchValue);
            moveNode = Find(moveValue);

            return MoveAfter(anchNode, moveNode);
        }

        /// <summary>
        /// Moves one node after another.
        /// </summary>
        public bool MoveAfter(UniqueLinkedListNode<T> anchNode, UniqueLinkedListNode<T> moveNode)
        {
            bool result = this.items.Contains(anchNode) 
                && this.items.Contains(moveNode);

            if (result)
            {
                UniqueLinkedListNode<T> anchNodeNext = anchNode.Next;
                UniqueLinkedListNode<T> moveNodePrevious = moveNode.Previous;
                UniqueLinkedListNode<T> moveNodeNext = moveNode.Next;

                if (moveNode.Equals(anchNodeNext))
                {
                    anchNodeNext = moveNodeNext;
                }

                // The moved node is unlinked first and the head or tail is reassigned if it was
                // the node. Only after that is it reinserted after anchNodeNext's predecessor, so
                // a node taken from the end does not leave Last pointing at it.
                InsertNodesBefore(moveNodePrevious, moveNodeNext);

                if (this.First.Equals(moveNode))
                {
                    this.First = moveNodeNext;
                }
                else if(this.Last.Equals(moveNode))
                {
                    this.Last = moveNodePrevious;
                }

                InsertNodesBefore(anchNode, moveNode);
                InsertNodesBefore(moveNode, anchNodeNext);

                // Last is checked after relinking. An anchor that was the tail makes the moved
                // node the new tail.
                if (this.Last.Equals(anchNode))
                {
                    this.Last = moveNode;
                }
            }

            return result;
        }

        /// <summary>
        /// Moves one node before another.
        /// </summary>
        public bool MoveBefore(T anchValue, T moveValue)
        {
            UniqueLinkedListNode<T> anchNode;
            UniqueLinkedListNode<T> moveNode;

            anchNode = Find(anchValue);
            moveNode = Find(moveValue);

            return MoveBefore(anchNode, moveNode);
        }

        /// <summary>
        /// Moves one node before another.
        /// </summary>
        public bool MoveBefore(UniqueLinkedListNode<T> anchNode, UniqueLinkedListNode<T> moveNode)
        {
            bool result = this.items.Contains(anchNode) 
                && this.items.Contains(moveNode);

            if (result)
            {
                UniqueLinkedListNode<T> anchNodePrevious = anchNode.Previous;
                UniqueLinkedListNode<T> moveNodePrevious = moveNode.Previous;
                UniqueLinkedListNode<T> moveNodeNext = moveNode.Next;

                if (moveNode.Equals(anchNodePrevious))
                {
                    anchNodePrevious = moveNodePrevious;
                }

                // Same unlink-then-reinsert order as MoveAfter. The anchor's previous node was
                // captured before unlinking, so it is used as the new predecessor of the moved
                // node.
                InsertNodesBefore(moveNodePrevious, moveNodeNext);

                if (this.First.Equals(moveNode))
                {
                    this.First = moveNodeNext;
                }
                else if (this.Last.Equals(moveNode))
                {
                    this.Last = moveNodePrevious;
                }

                InsertNodesBefore(anchNodePrevious, moveNode);
                InsertNodesBefore(moveNode, anchNode);

                // An anchor that was the head makes the moved node the new head. The First check
                // runs after the First update for a moved head node above.
                if (this.First.Equals(anchNode))
                {
                    this.First = moveNode;
                }
            }

            return result;
        }

        /// <summary>
        /// Replaces specified node with new node.
        /// </summary>
        public bool Replace(T value, UniqueLinkedListNode<T> newNode)
        {
            UniqueLinkedListNode<T> node = Find(value);
            return Replace(node, newNode);

        }

        /// <summary>
        /// Replaces specified node with new node.
        /// </summary>
        public bool Replace(UniqueLinkedListNode<T> node, UniqueLinkedListNode<T> newNode)
        {
            bool result = this.items.Contains(node);

            if (result)
            {
                UniqueLinkedListNode<T> existing = Find(newNode.Value);

                if (existing != null && !existing.Equals(node))
                {
                    throw new ArgumentException(
                        "New node cannot be added because it exists already in this collection.");
                }

                UniqueLinkedListNode<T> nodePrevious = node.Previous;
                UniqueLinkedListNode<T> nodeNext = node.Next;

                // The new node takes over both of the old node's neighbours. A null neighbour
                // leaves it as head or tail, and First and Last are then updated by identity.
                InsertNodesBefore(nodePrevious, newNode);
                InsertNodesBefore(newNode, nodeNext);

                // The node list is updated after relinking so that Count stays the same. The old
                // node's pointers are cleared last, because its neighbours were read from them
                // above.
                items.Add(newNode);
                items.Remove(node);

                if (this.First.Equals(node))
                {
                    this.First = newNode;
                }

                if (this.Last.Equals(node))
                {
                    this.Last = newNode;
                }

                node.Previous = null;
                node.Next = null;
            }

            return result;
        }

        /// <summary>
        /// Links the two nodes so that newNode directly follows node: node.Next becomes newNode and
        /// newNode.Previous becomes node. A null on one side clears only the other node's pointer,
        /// so (null, x) makes x a head and (x, null) makes x a tail. Two nulls, or a node passed as
        /// both arguments, change nothing, so a node is never linked to itself.
        /// </summary>
        private void InsertNodesBefore(UniqueLinkedListNode<T> node, UniqueLinkedListNode<T> newNode)
        {
            if ((node == null && newNode == null) ||
                (node != null && node.Equals(newNode)))
            {
                return;
            }

            if (node != null)
            {
                node.Next = newNode;
            }

            if (newNode != null)
            {
                newNode.Previous = node;
            }
        }

        /// <summary>
        /// Returns the stored node whose value equals the specified value, or null when there is none.
        /// </summary>
        /// <param name="value">The value to look for.</param>
        public UniqueLinkedListNode<T> Find(T value)
        {
            foreach (UniqueLinkedListNode<T> node in this.items)
            {
                if (EqualityComparer<T>.Default.Equals(node.Value, value))
                {
                    return node;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a new Collection on each call by walking the links from First. Changing the
        /// result does not affect the list, and Values does the same work every time it is read.
        /// </summary>
        private Collection<T> GetValues()
        {
            Collection<T> result = new Collection<T>();

            foreach (var item in this)
            {
                result.Add(item);
            }

            return result;
        }

        #region ICollection Members

        /// <summary>
        /// Adds new node at the last position.
        /// </summary>
        /// <param name="value">The value of new node.</param>
        public void Add(T value)
        {
            UniqueLinkedListNode<T> newNode = new UniqueLinkedListNode<T>(this, value);

            AddLast(newNode);
        }

        /// <summary>
        /// Clears current collection.
        /// </summary>
        public void Clear()
        {
            // Only the list's references are dropped. Nodes held by callers keep their Next and
            // Previous values.
            this.items.Clear();
            this.First = null;
            this.Last = null;
        }

        /// <summary>
        /// Checks whether this collection contains a node with specified value.
        /// </summary>
        public bool Contains(T value)
        {
            if (Find(value) == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies values of this collection to array.
        /// </summary>
        public void CopyTo(T[] array, int arrayIndex)
        {
            Collection<T> c = GetValues();
            c.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Returns number of items in this collection.
        /// </summary>
        public int Count
        {
            // Counts stored nodes, not links, so it stays correct only while every add, remove and
            // replace keeps the node list in step.
            get { return this.items.Count; }
        }

        /// <summary>
        /// Specifies whether this collection is read only or not.
        /// </summary>
        public bool IsReadOnly
        {
            get { return this.isReadOnly; }
        }

        /// <summary>
        /// Removes first node with specified value from this collection.
        /// </summary>
        /// <param name="value">The value to remove from this collection.</param>
        public bool Remove(T value)
        {
            bool result = false;

            UniqueLinkedListNode<T> node = Find(value);

            if (node != null)
            {
                // The node list is updated first. The unlink below still reads node.Previous and
                // node.Next, so they are cleared only at the end. A single remaining node leaves
                // First and Last null.
                result = this.items.Remove(node);

                if (result)
                {
                    InsertNodesBefore(node.Previous, node.Next);

                    if (this.First.Equals(node))
                    {
                        this.First = node.Next;
                    }

                    if (this.Last.Equals(node))
                    {
                        this.Last = node.Previous;
                    }

                    node.Next = null;
                    node.Previous = null;
                }
            }

            return result;
        }
        #endregion

        #region IEnumerable<T> Members

        /// <summary>
        ///  Returns an enumerator that iterates through the collection.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            // The enumerator captures the head at creation and then follows Next links live, so
            // relinking during enumeration changes what is visited.
            return new Enumerator(this.First);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new Enumerator(First);
        }
        #endregion

        /// <summary>
        /// Enumerates elements of a Unique Linked List of T.
        /// </summary>
        public sealed class Enumerator : IEnumerator<T>
        {
            private UniqueLinkedListNode<T> first;
            private UniqueLinkedListNode<T> current = null;

            /// <summary>
            /// First node of list.
            /// </summary>
            public UniqueLinkedListNode<T> First
            {
                get { return first; }
                set { first = value; }
            }

            // Constructor
            public Enumerator(UniqueLinkedListNode<T> first)
            {
                this.First = first;
            }

            #region IEnumerator<T> Members

            /// <summary>
            /// Gets the current node.
            /// </summary>
            public T Current
            {
                get
                {
                    // Before the first MoveNext, or after the end, this returns default(T) instead
                    // of throwing.
                    if (current == null)
                    {
                        return default(T);
                    }

                    return current.Value;
                }
            }

            /// <summary>
            /// Releases all resources used by this enumerator.
            /// </summary>
            public void Dispose()
            {
                // Dropping both references means a later MoveNext finds nothing and returns false.
                current = null;
                First = null;
            }

            #endregion

            #region IEnumerator Members

            /// <summary>
            /// Gets the current element in the collection.
            /// </summary>
            object System.Collections.IEnumerator.Current
            {
                get
                {
                    if (current == null)
                    {
                        return default(T);
                    }

                    return current.Value;
                }
            }

            /// <summary>
            /// Advances the enumerator to the next element of the collection.
            /// </summary>
            /// <returns>
            /// <b>true</b> if the enumerator was successfully advanced to the next element; <b>false</b> if the enumerator has passed the end of the collection.
            /// </returns>
            public bool MoveNext()
            {
                // A null current marks the position before the first element. Because null also
                // marks the end, calling MoveNext again after it returned false starts over from
                // First.
                if (current == null)
                {
                    current = First;
                }
                else
                {
                    current = current.Next;
                }

                return current != null;
            }

            /// <summary>
            /// Sets the enumerator to its initial position, which is before the first element in the collection.
            /// </summary>
            public void Reset()
            {
                // Only the position is reset. The starting node stays the one captured when the
                // enumerator was created.
                this.current = null;
            }

            #endregion
        }
    }
}
