/*
 * Keeps key/value nodes in a doubly linked chain, whose order lives in each node's Previous and
 * Next links plus the First and Last references, while innerList records which nodes belong to the
 * list for Contains, Count, CopyTo and Remove. Lookups by key or value enumerate the chain through
 * Enumerator, so FindKey, ContainsKey, the indexer and every key-based overload take linear time.
 * AddAfter, AddBefore, AddFirst and AddLast reject a key already present, splice the node in with
 * Connect and then append it to innerList. The Move methods relink nodes already present and patch
 * First and Last when an end changes. Every change must keep the chain and innerList describing
 * the same nodes, since enumeration reads one and membership the other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Telremex.Collections.Generic {
	/// <summary>
	/// Represents a doubly linked list with internal identifiers.
	/// </summary>
	[Serializable]
	[System.Runtime.InteropServices.ComVisible(false)]
	public partial class KeyedLinkedList<TKey, TValue> : ICollection<KeyedLinkedListNode<TKey, TValue>> {
		/// <summary>
		/// The internal list of the represented class.
		/// </summary>
		private Collection<KeyedLinkedListNode<TKey, TValue>> innerList =
			new Collection<KeyedLinkedListNode<TKey, TValue>>();
		/// <summary>
		/// The list's first element.
		/// </summary>
		private KeyedLinkedListNode<TKey, TValue> first;
		/// <summary>
		/// The list's last element.
		/// </summary>
		private KeyedLinkedListNode<TKey, TValue> last;

		public KeyedLinkedListNode<TKey, TValue> First {
			get { return first; }
			internal set { first = value; }
		}

		public KeyedLinkedListNode<TKey, TValue> Last {
			get { return last; }
			internal set { last = value; }
		}

		/// <summary>
		/// Builds a new collection on every access by walking the chain, so it is a snapshot in
		/// list order and editing it does not change the list.
		/// </summary>
		public Collection<TKey> Keys {
			get { return GetKeys(); }
		}

		public Collection<TValue> Values {
			get { return GetValues(); }
		}

		/// <summary>
		/// Both accessors locate the node with FindKey and throw IndexOutOfRangeException for an
		/// absent key, so the setter can only change an existing node's value and never adds one.
		/// </summary>
		public TValue this[TKey key] {
			get {
				KeyedLinkedListNode<TKey, TValue> node = FindKey(key);

				if (node == null) {
					throw new IndexOutOfRangeException(ExceptionMessages.IdentifierNotPresent);
				}

				return node.Value;
			}
			set {
				KeyedLinkedListNode<TKey, TValue> node = FindKey(key);

				if (node == null) {
					throw new IndexOutOfRangeException(ExceptionMessages.IdentifierNotPresent);
				}

				node.Value = value;
			}
		}

		/// <summary>
		/// Goes through the explicit ICollection Add, which tests membership of the node object in
		/// innerList rather than calling ContainsKey.
		/// </summary>
		public void Add(TKey key, TValue value) {
			KeyedLinkedListNode<TKey, TValue> newNode =
				new KeyedLinkedListNode<TKey, TValue>(this, key, value);

			((ICollection<KeyedLinkedListNode<TKey, TValue>>)this).Add(newNode);
		}

		/// <summary>
		/// The anchor is looked up again by its key, so any node carrying the anchor's key locates
		/// the position. Example: for A-B, AddAfter(A, X) saves B, links A to X and X to B, giving
		/// A-X-B.
		/// </summary>
		public void AddAfter(KeyedLinkedListNode<TKey, TValue> node, KeyedLinkedListNode<TKey, TValue> newNode) {
			if (ContainsKey(newNode.Key)) {
				throw new ArgumentException(ExceptionMessages.IdentifierDuplicated);
			}

			KeyedLinkedListNode<TKey, TValue> curNode = FindKey(node.Key);
			KeyedLinkedListNode<TKey, TValue> curNext = null;

			if (curNode == null) {
				throw new IndexOutOfRangeException(ExceptionMessages.AnchorNodeNotPresent);
			}

			// Read before Connect overwrites curNode.Next; without it the old successor would be
			// lost.
			curNext = curNode.Next;

			Connect(curNode, newNode);

			if (curNext != null) {
				Connect(newNode, curNext);
			}
			else {
				// With no successor the anchor was the tail, so the new node becomes Last.
				Last = newNode;
			}

			innerList.Add(newNode);
		}

		public KeyedLinkedListNode<TKey, TValue> AddAfter(KeyedLinkedListNode<TKey, TValue> node,
			TKey key, TValue value) {
			KeyedLinkedListNode<TKey, TValue> newNode =
				new KeyedLinkedListNode<TKey, TValue>(this, key, value);

			AddAfter(node, newNode);

			return newNode;
		}

		/// <summary>
		/// Mirrors AddAfter: it saves the anchor's predecessor, links it to the new node, or makes
		/// the new node First when there is none, and then links the new node to the anchor.
		/// </summary>
		public void AddBefore(KeyedLinkedListNode<TKey, TValue> node, KeyedLinkedListNode<TKey, TValue> newNode) {
			if (ContainsKey(newNode.Key)) {
				throw new ArgumentException(ExceptionMessages.IdentifierDuplicated);
			}

			KeyedLinkedListNode<TKey, TValue> curNode = FindKey(node.Key);
			KeyedLinkedListNode<TKey, TValue> curPrevious = null;

			if (curNode == null) {
				throw new IndexOutOfRangeException(ExceptionMessages.AnchorNodeNotPresent);
			}

			curPrevious = curNode.Previous;

			if (curPrevious != null) {
				Connect(curPrevious, newNode);
			}
			else {
				First = newNode;
			}

			Connect(newNode, curNode);

			innerList.Add(newNode);
		}

		public KeyedLinkedListNode<TKey, TValue> AddBefore(KeyedLinkedListNode<TKey, TValue> node,
			TKey key, TValue value) {
			KeyedLinkedListNode<TKey, TValue> newNode =
				new KeyedLinkedListNode<TKey, TValue>(this, key, value);

			AddBefore(node, newNode);

			return newNode;
		}

		/// <summary>
		/// For an empty list the node becomes both First and Last; otherwise Connect sets its Next
		/// to the old head and the old head's Previous back to it.
		/// </summary>
		public void AddFirst(KeyedLinkedListNode<TKey, TValue> node) {
			if (ContainsKey(node.Key)) {
				throw new ArgumentException(ExceptionMessages.IdentifierDuplicated);
			}

			KeyedLinkedListNode<TKey, TValue> curFirst = First;

			First = node;

			if (curFirst != null) {
				Connect(node, curFirst);
			}
			else {
				Last = node;
			}

			innerList.Add(node);
		}

		public KeyedLinkedListNode<TKey, TValue> AddFirst(TKey key, TValue value) {
			KeyedLinkedListNode<TKey, TValue> newNode =
				new KeyedLinkedListNode<TKey, TValue>(this, key, value);

			AddFirst(newNode);

			return newNode;
		}

		/// <summary>
		/// Matches the ICollection Add path except that duplicates are detected by key. On an empty
		/// list Last is null, so no link is made and the node becomes both ends.
		/// </summary>
		public void AddLast(KeyedLinkedListNode<TKey, TValue> node) {
			if (ContainsKey(node.Key)) {
				throw new ArgumentException(ExceptionMessages.IdentifierDuplicated);
			}

			if (First == null) {
				First = node;
			}

			if (Last != null) {
				Connect(Last, node);
			}

			Last = node;

			innerList.Add(node);
		}

		public KeyedLinkedListNode<TKey, TValue> AddLast(TKey key, TValue value) {
			KeyedLinkedListNode<TKey, TValue> newNode =
				new KeyedLinkedListNode<TKey, TValue>(this, key, value);

			AddLast(newNode);

			return newNode;
		}

		/// <summary>
		/// A missing key makes FindKey return null, which is passed on to the node overload.
		/// </summary>
		public bool MoveFirst(TKey key) {
			KeyedLinkedListNode<TKey, TValue> curNode = FindKey(key);

			return MoveFirst(curNode);
		}

		/// <summary>
		/// Returns true for a member even when it is already First and nothing moves.
		/// </summary>
		public bool MoveFirst(KeyedLinkedListNode<TKey, TValue> node) {
			bool result = ((ICollection<KeyedLinkedListNode<TKey, TValue>>)this).Contains(node);
			if (result && !node.Equals(First)) {
				KeyedLinkedListNode<TKey, TValue> curPrevious = node.Previous;
				KeyedLinkedListNode<TKey, TValue> curNext = node.Next;

				// Unlinks the node by joining its neighbours; with no predecessor only the
				// successor's Previous is cleared.
				Connect(curPrevious, curNext);

				// Check for altered List.Last
				if (node.Equals(Last)) {
					Last = curPrevious;
				}

				// Clears the moved node's Previous before it is placed at the front.
				Connect(null, node);
				Connect(node, First);

				First = node;
			}

			return result;
		}

		public bool MoveLast(TKey key) {
			KeyedLinkedListNode<TKey, TValue> curNode = FindKey(key);

			return MoveLast(curNode);
		}

		/// <summary>
		/// Mirror of MoveFirst: unlink, move First forward when the node was the head, then append
		/// it after the old Last.
		/// </summary>
		public bool MoveLast(KeyedLinkedListNode<TKey, TValue> node) {
			bool result = ((ICollection<KeyedLinkedListNode<TKey, TValue>>)this).Contains(node);
			if (result && !node.Equals(Last)) {
				KeyedLinkedListNode<TKey, TValue> curPrevious = node.Previous;
				KeyedLinkedListNode<TKey, TValue> curNext = node.Next;

				Connect(curPrevious, curNext);

				// Check for altered List.First
				if (node.Equals(First)) {
					First = curNext;
				}

				Connect(Last, node);
				Connect(node, null);

				Last = node;
			}

			return result;
		}

		public bool MoveBetween(TKey firstKey, TKey secondKey) {
			KeyedLinkedListNode<TKey, TValue> firstNode = FindKey(firstKey);
			KeyedLinkedListNode<TKey, TValue> secondNode = FindKey(secondKey);

			return MoveBetween(firstNode, secondNode);
		}

		/// <summary>
		/// Swaps the positions of two member nodes by capturing both neighbour pairs and
		/// reconnecting each node into the other's place.
		/// </summary>
		public bool MoveBetween(KeyedLinkedListNode<TKey, TValue> firstNode, KeyedLinkedListNode<TKey, TValue> secondNode) {
			bool result = ((ICollection<KeyedLinkedListNode<TKey, TValue>>)this).Contains(firstNode) &&
				((ICollection<KeyedLinkedListNode<TKey, TValue>>)this).Contains(secondNode);
			if (result) {
				KeyedLinkedListNode<TKey, TValue> curPrevious = firstNode.Previous;
				KeyedLinkedListNode<TKey, TValue> curNext = firstNode.Next;

				KeyedLinkedListNode<TKey, TValue> altPrevious = secondNode.Previous;
				KeyedLinkedListNode<TKey, TValue> altNext = secondNode.Next;

				// Adjacent nodes would otherwise be linked to themselves. Example: A-F-S-B has
				// curNext=S and altPrevious=F, which are redirected to F and S, so the four
				// Connect calls give A-S-F-B.
				if (curNext != null && curNext.Equals(secondNode) && altPrevious.Equals(firstNode)) {
					curNext = firstNode;
					altPrevious = secondNode;
				}
				else if (altNext != null && altNext.Equals(firstNode)) {
					// The reverse adjacency, where secondNode directly precedes firstNode, is
					// handled the same way with the roles exchanged.
					altNext = secondNode;
					curPrevious = firstNode;
				}

				Connect(altPrevious, firstNode);
				Connect(firstNode, altNext);

				Connect(curPrevious, secondNode);
				Connect(secondNode, curNext);

				// Check for altered List.First and .Last
				if (First.Equals(firstNode)) {
					First = secondNode;
				}
				else if (First.Equals(secondNode)) {
					First = firstNode;
				}

				if (Last.Equals(firstNode)) {
					Last = secondNode;
				}
				else if (Last.Equals(secondNode)) {
					Last = firstNode;
				}
			}

			return result;
		}

		public bool MoveAfter(TKey anchKey, TKey moveKey) {
			KeyedLinkedListNode<TKey, TValue> anchNode = FindKey(anchKey);
			KeyedLinkedListNode<TKey, TValue> moveNode = FindKey(moveKey);

			return MoveAfter(anchNode, moveNode);
		}

		/// <summary>
		/// Places moveNode directly after anchNode. Example: for A-B-C, MoveAfter(A, C) saves
		/// posterior B, unlinks C so Last becomes B, then links A-C and C-B, giving A-C-B.
		/// </summary>
		public bool MoveAfter(KeyedLinkedListNode<TKey, TValue> anchNode, KeyedLinkedListNode<TKey, TValue> moveNode) {
			bool result = ((ICollection<KeyedLinkedListNode<TKey, TValue>>)this).Contains(anchNode) &&
				((ICollection<KeyedLinkedListNode<TKey, TValue>>)this).Contains(moveNode);
			if (result) {
				KeyedLinkedListNode<TKey, TValue> anchPosteriorNode = anchNode.Next;

				KeyedLinkedListNode<TKey, TValue> movePreviousNode = moveNode.Previous;
				KeyedLinkedListNode<TKey, TValue> moveNextNode = moveNode.Next;
				// When moveNode already follows the anchor, its own successor becomes the target
				// so moveNode is not linked to itself.
				if (moveNode.Equals(anchPosteriorNode)) {
					anchPosteriorNode = moveNextNode;
				}

				Connect(movePreviousNode, moveNextNode);

				// Check for altered List.First and .Last
				if (First.Equals(moveNode)) {
					First = moveNextNode;
				} else if (Last.Equals(moveNode)) {
					Last = movePreviousNode;
				}

				Connect(anchNode, moveNode);
				Connect(moveNode, anchPosteriorNode);

				// Second branch of the check
				if (Last.Equals(anchNode)) {
					// Runs after relinking, since a tail anchor hands the Last role to the moved
					// node.
					Last = moveNode;
				}
			}

			return result;
		}

		public bool MoveBefore(TKey anchKey, TKey moveKey) {
			KeyedLinkedListNode<TKey, TValue> anchNode = FindKey(anchKey);
			KeyedLinkedListNode<TKey, TValue> moveNode = FindKey(moveKey);

			return MoveBefore(anchNode, moveNode);
		}

		/// <summary>
		/// Mirror of MoveAfter that uses the anchor's predecessor and gives the First role to the
		/// moved node when the anchor was the head.
		/// </summary>
		public bool MoveBefore(KeyedLinkedListNode<TKey, TValue> anchNode, KeyedLinkedListNode<TKey, TValue> moveNode) {
			bool result = ((ICollection<KeyedLinkedListNode<TKey, TValue>>)this).Contains(anchNode) &&
				((ICollection<KeyedLinkedListNode<TKey, TValue>>)this).Contains(moveNode);
			if (result) {
				KeyedLinkedListNode<TKey, TValue> anchPreviousNode = anchNode.Previous;

				KeyedLinkedListNode<TKey, TValue> movePreviousNode = moveNode.Previous;
				KeyedLinkedListNode<TKey, TValue> moveNextNode = moveNode.Next;
				if (moveNode.Equals(anchPreviousNode)) {
					anchPreviousNode = movePreviousNode;
				}

				Connect(movePreviousNode, moveNextNode);

				// Check for altered List.First and .Last
				if (First.Equals(moveNode)) {
					First = moveNextNode;
				} else if (Last.Equals(moveNode)) {
					Last = movePreviousNode;
				}

				Connect(anchPreviousNode, moveNode);
				Connect(moveNode, anchNode);

				// Second branch of the check
				if (First.Equals(anchNode)) {
					First = moveNode;
				}
			}

			return result;
		}

		public bool Replace(TKey key, KeyedLinkedListNode<TKey, TValue> newNode) {
			KeyedLinkedListNode<TKey, TValue> curNode = FindKey(key);

			return Replace(curNode, newNode);
		}

		/// <summary>
		/// Puts newNode at the old node's position. newNode may share the replaced node's key, but
		/// a key held by any other node throws.
		/// </summary>
		public bool Replace(KeyedLinkedListNode<TKey, TValue> node, KeyedLinkedListNode<TKey, TValue> newNode) {
			bool result = ((ICollection<KeyedLinkedListNode<TKey, TValue>>)this).Contains(node);
			if (result) {
				KeyedLinkedListNode<TKey, TValue> existing = FindKey(newNode.Key);

				if (existing != null && !existing.Equals(node)) {
					throw new ArgumentException(ExceptionMessages.IdentifierDuplicated);
				}

				KeyedLinkedListNode<TKey, TValue> curPrevious = node.Previous;
				KeyedLinkedListNode<TKey, TValue> curNext = node.Next;

				Connect(curPrevious, newNode);
				Connect(newNode, curNext);

				// Swaps membership so that Count and Contains reflect the exchange made in the
				// chain.
				innerList.Add(newNode);
				innerList.Remove(node);

				// Check for altered List.First and .Last
				if (First.Equals(node)) {
					First = newNode;
				}
				if (Last.Equals(node)) {
					Last = newNode;
				}

				// Isolate the node
				node.Previous = null;
				node.Next = null;
			}

			return result;
		}

		public bool ContainsKey(TKey key) {
			if (FindKey(key) == null) {
				return false;
			}

			return true;
		}

		public bool ContainsValue(TValue value) {
			if (FindValue(value) == null) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// For a missing key FindKey returns null, and the ICollection Remove returns false for
		/// null.
		/// </summary>
		public bool Remove(TKey key) {
			KeyedLinkedListNode<TKey, TValue> curNode = FindKey(key);

			return ((ICollection<KeyedLinkedListNode<TKey, TValue>>)this).Remove(curNode);
		}

		/// <summary>
		/// Scans the whole chain instead of stopping at a match, so if keys repeated the last match
		/// in order would be returned.
		/// </summary>
		public KeyedLinkedListNode<TKey, TValue> FindKey(TKey key) {
			KeyedLinkedListNode<TKey, TValue> result = null;

			foreach (KeyedLinkedListNode<TKey, TValue> node in this) {
				if (node.Key.Equals(key)) {
					result = node;
				}
			}

			return result;
		}

		public KeyedLinkedListNode<TKey, TValue> FindValue(TValue value) {
			KeyedLinkedListNode<TKey, TValue> result = null;

			foreach (KeyedLinkedListNode<TKey, TValue> node in this) {
				if (node.Value.Equals(value)) {
					result = node;
				}
			}

			return result;
		}

		/// <summary>
		/// Sets node.Next and nextNode.Previous, with either side allowed to be null to mark an end
		/// of the chain.
		/// </summary>
		private void Connect(KeyedLinkedListNode<TKey, TValue> node, KeyedLinkedListNode<TKey, TValue> nextNode) {
			// Skips the call when both sides are null or when a node would be linked to itself.
			if ((node == null && nextNode == null) ||
				(node != null && node.Equals(nextNode))) {
				return;
			}

			if (node != null) {
				node.Next = nextNode;
			}

			if (nextNode != null) {
				nextNode.Previous = node;
			}
		}

		private Collection<TKey> GetKeys() {
			Collection<TKey> result = new Collection<TKey>();

			foreach (KeyedLinkedListNode<TKey, TValue> node in this) {
				result.Add(node.Key);
			}

			return result;
		}

		private Collection<TValue> GetValues() {
			Collection<TValue> result = new Collection<TValue>();

			foreach (KeyedLinkedListNode<TKey, TValue> node in this) {
				result.Add(node.Value);
			}

			return result;
		}

		#region ICollection<KeyedLinkedListNode<TKey, TValue>> Members

		/// <summary>
		/// The node is appended at the tail. The duplicate check uses innerList membership of the
		/// node itself, not its key.
		/// </summary>
		void ICollection<KeyedLinkedListNode<TKey,TValue>>.Add(KeyedLinkedListNode<TKey, TValue> item) {
			if (((ICollection<KeyedLinkedListNode<TKey, TValue>>)this).Contains(item)) {
				throw new ArgumentException(ExceptionMessages.IdentifierDuplicated);
			}

			if (First == null) {
				First = item;
			}

			if (Last != null) {
				Connect(Last, item);
			}

			Last = item;

			innerList.Add(item);
		}

		/// <summary>
		/// Only the list's references are dropped. The enumerator starts from First, so a null
		/// First makes enumeration and every find return nothing.
		/// </summary>
		public void Clear() {
			innerList.Clear();
			First = null;
			Last = null;
		}

		bool ICollection<KeyedLinkedListNode<TKey, TValue>>.Contains(
			KeyedLinkedListNode<TKey, TValue> item) {
			return innerList.Contains(item);
		}

		void ICollection<KeyedLinkedListNode<TKey, TValue>>.CopyTo(
			KeyedLinkedListNode<TKey, TValue>[] array, int arrayIndex) {
			innerList.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Counts innerList entries, not links in the chain.
		/// </summary>
		public int Count {
			get { return innerList.Count; }
		}

		bool ICollection<KeyedLinkedListNode<TKey, TValue>>.IsReadOnly {
			get { return false; }
		}

		/// <summary>
		/// Relinks only when innerList actually held the item, so a node that is not a member
		/// leaves the chain unchanged.
		/// </summary>
		bool ICollection<KeyedLinkedListNode<TKey, TValue>>.Remove(
			KeyedLinkedListNode<TKey, TValue> item) {
			bool result = false;

			if (item != null) {
				result = innerList.Remove(item);
				if (result) {
					// Connect changes the neighbours' links but not the item's own, so item.Next
					// and item.Previous are still valid for the First and Last updates below.
					Connect(item.Previous, item.Next);

					// Check for altered List.First and .Last
					if (First.Equals(item)) {
						First = item.Next;
					}

					if (Last.Equals(item)) {
						Last = item.Previous;
					}

					// Detaches the removed node so it no longer points into the list.
					item.Next = null;
					item.Previous = null;
				}
			}

			return result;
		}

		#endregion

		#region IEnumerable<KeyedLinkedListNode<TKey, TValue>> Members

		/// <summary>
		/// Each call starts a fresh enumerator at the current First.
		/// </summary>
		public IEnumerator<KeyedLinkedListNode<TKey, TValue>> GetEnumerator() {
			return new Enumerator(First);
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator() {
			return new Enumerator(First);
		}

		#endregion

	}
}
