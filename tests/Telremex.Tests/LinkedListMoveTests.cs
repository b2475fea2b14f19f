/*
 * Checks that moves, swaps and replacements in KeyedLinkedList and UniqueLinkedList keep both link
 * directions consistent. Each test builds a list through Keyed or Unique and performs one
 * operation. It then compares the forward order with the order the Backward helpers rebuild from
 * Last through the Previous links, which catches a broken back link that forward enumeration would
 * miss.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telremex.Collections.Generic;
using Xunit;

namespace Telremex.Tests
{
    public class LinkedListMoveTests
    {
        private static List<string> Backward(KeyedLinkedList<string, int> list)
        {
            var keys = new List<string>();
            // The count guard ends the walk after at most Count + 1 nodes, so a cycle in the
            // Previous links shows up as an extra element instead of an endless loop.
            for (var node = list.Last; node != null && keys.Count <= list.Count; node = node.Previous)
            {
                // Inserting at the front turns the backward walk back into forward order, so the
                // result can be compared with the same expected array.
                keys.Insert(0, node.Key);
            }
            return keys;
        }

        private static List<string> Backward(UniqueLinkedList<string> list)
        {
            var values = new List<string>();
            for (var node = list.Last; node != null && values.Count <= list.Count; node = node.Previous)
            {
                values.Insert(0, node.Value);
            }
            return values;
        }

        private static KeyedLinkedList<string, int> Keyed(params string[] keys)
        {
            var list = new KeyedLinkedList<string, int>();
            for (int i = 0; i < keys.Length; i++)
            {
                list.AddLast(keys[i], i);
            }
            return list;
        }

        private static UniqueLinkedList<string> Unique(params string[] values)
        {
            var list = new UniqueLinkedList<string>();
            foreach (string value in values)
            {
                list.Add(value);
            }
            return list;
        }

        [Fact]
        public void KeyedLinkedList_MoveOntoTheNeighbouringPlaceKeepsBothLinkDirections()
        {
            var after = Keyed("a", "b", "c", "d");
            // b already sits after a, and in the next case b already sits before c, so both moves
            // must leave a,b,c,d unchanged in both directions.
            Assert.True(after.MoveAfter("a", "b"));
            Assert.Equal(new[] { "a", "b", "c", "d" }, after.Keys);
            Assert.Equal(new[] { "a", "b", "c", "d" }, Backward(after));

            var before = Keyed("a", "b", "c", "d");
            Assert.True(before.MoveBefore("c", "b"));
            Assert.Equal(new[] { "a", "b", "c", "d" }, before.Keys);
            Assert.Equal(new[] { "a", "b", "c", "d" }, Backward(before));
        }

        [Fact]
        public void KeyedLinkedList_ReplaceRefusesAKeyHeldByAnotherNode()
        {
            var list = Keyed("a", "b", "c");

            // A replacement node keyed "a" would give two nodes the same key, so the call must
            // throw and leave the list untouched.
            Assert.Throws<ArgumentException>(() => list.Replace("b", new KeyedLinkedListNode<string, int>(list, "a", 9)));
            Assert.Equal(new[] { "a", "b", "c" }, list.Keys);

            // Reusing the replaced node's own key is allowed and swaps in the new value 7.
            Assert.True(list.Replace("b", new KeyedLinkedListNode<string, int>(list, "b", 7)));
            Assert.Equal(7, list["b"]);
        }

        [Fact]
        public void UniqueLinkedList_MovesAndSwapsKeepEveryNodeLinked()
        {
            var after = Unique("a", "b", "c", "d");
            Assert.True(after.MoveAfter("a", "b"));
            Assert.Equal(new[] { "a", "b", "c", "d" }, after.ToArray());
            Assert.Equal(new[] { "a", "b", "c", "d" }, Backward(after));

            var before = Unique("a", "b", "c", "d");
            Assert.True(before.MoveBefore("c", "b"));
            Assert.Equal(new[] { "a", "b", "c", "d" }, before.ToArray());
            Assert.Equal(new[] { "a", "b", "c", "d" }, Backward(before));

            var swapLast = Unique("a", "b", "c");
            // This swaps the first and last nodes: a,b,c becomes c,b,a, which rewrites the middle
            // node's links to both ends.
            Assert.True(swapLast.MoveBetween("c", "a"));
            Assert.Equal(new[] { "c", "b", "a" }, swapLast.ToArray());
            Assert.Equal(new[] { "c", "b", "a" }, Backward(swapLast));

            var swapBackward = Unique("a", "b", "c", "d");
            // This is an adjacent swap named in reverse order, so c and b trade places, giving
            // a,c,b,d.
            Assert.True(swapBackward.MoveBetween("c", "b"));
            Assert.Equal(new[] { "a", "c", "b", "d" }, swapBackward.ToArray());
            Assert.Equal(new[] { "a", "c", "b", "d" }, Backward(swapBackward));
        }

        [Fact]
        public void UniqueLinkedList_ReplaceRefusesAValueStoredElsewhere()
        {
            var list = Unique("a", "b", "c");

            Assert.Throws<ArgumentException>(() => list.Replace("b", new UniqueLinkedListNode<string>(list, "a")));
            Assert.Equal(new[] { "a", "b", "c" }, list.ToArray());

            // A value not yet stored is accepted and takes b's position, giving a,x,c.
            Assert.True(list.Replace("b", new UniqueLinkedListNode<string>(list, "x")));
            Assert.Equal(new[] { "a", "x", "c" }, list.ToArray());
        }
    }
}
