/*
 * Walks a KeyedLinkedList by following each node's Next link from the given First node, with a
 * null current marking the position before the first node.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Telremex.Collections.Generic {

	public partial class KeyedLinkedList<TKey, TValue> {
		public sealed class Enumerator : IEnumerator<KeyedLinkedListNode<TKey, TValue>> {
			private KeyedLinkedListNode<TKey, TValue> first;
			private KeyedLinkedListNode<TKey, TValue> current;

			public KeyedLinkedListNode<TKey, TValue> First {
				get { return first; }
				set { first = value; }
			}

			public Enumerator(KeyedLinkedListNode<TKey, TValue> first) {
				this.First = first;
			}

			#region IEnumerator<KeyedLinkedListNode<TKey,TValue>> Members

			public KeyedLinkedListNode<TKey, TValue> Current {
				get { return current; }
			}

			#endregion

			#region IDisposable Members

			public void Dispose() {
				current = null;
				First = null;
			}

			#endregion

			#region IEnumerator Members

			object IEnumerator.Current {
				get { return current; }
			}

			/// <summary>
			/// From the start position the first call yields First, and each later call follows
			/// Next, returning false once a null link is reached. Example: for A-B the calls give
			/// A, then B, then false.
			/// </summary>
			public bool MoveNext() {
				if (current == null) {
					current = First;
				}
				else {
					current = current.Next;
				}

				return (current != null);
			}

			/// <summary>
			/// Only clears the position, so the next MoveNext starts again at First.
			/// </summary>
			public void Reset() {
				current = null;
			}

			#endregion

		}

	}
}
