/*
 * Verifies the change events raised by NotifyCollection, NotifyDictionary and
 * NotifyKeyedCollection: the action of each change, the items it carries and the index it reports.
 * Each test subscribes through Record, performs a sequence of edits, then checks the captured
 * event list, including that refused edits raise nothing. ItemCollection is the minimal keyed
 * subclass, keying items by their Key property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telremex.Collections;
using Telremex.Collections.Generic;
using Xunit;

namespace Telremex.Tests
{
    public class NotificationTests
    {
        private sealed class Item
        {
            public Item(string key) { Key = key; }
            public string Key { get; }
        }

        private sealed class ItemCollection : NotifyKeyedCollection<string, Item>
        {
            protected override string GetKeyForItem(Item item) { return item.Key; }
        }

        /// <summary>
        /// Returns a list that keeps filling as events arrive, and tests call it after their setup
        /// adds so that those additions are not recorded.
        /// </summary>
        private static List<NotifyCollectionChangedEventArgs> Record(INotifyCollectionChanged source)
        {
            var events = new List<NotifyCollectionChangedEventArgs>();
            source.CollectionChanged += (sender, e) => events.Add(e);
            return events;
        }

        [Fact]
        public void NotifyCollection_RaisesAddReplaceRemoveAndClear()
        {
            var collection = new NotifyCollection<string>();
            var events = Record(collection);

            collection.Add("a");
            collection.Add("b");
            collection[1] = "c";
            collection.Remove("a");
            collection.Clear();

            // Expected trace: add a at 0, add b at 1, replace b with c at 1, remove a from 0, then
            // clear the lone remaining c.
            Assert.Equal(new[] { NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Replace, NotifyCollectionChangedAction.Remove, NotifyCollectionChangedAction.Clear }, events.Select(e => e.Action).ToArray());
            Assert.Equal(new object[] { "b" }, events[1].NewItems.Cast<object>());
            Assert.Equal(1, events[1].NewStartingIndex);
            Assert.Equal(new object[] { "b" }, events[2].OldItems.Cast<object>());
            Assert.Equal(new object[] { "c" }, events[2].NewItems.Cast<object>());
            Assert.Equal(new object[] { "a" }, events[3].OldItems.Cast<object>());
            Assert.Equal(0, events[3].OldStartingIndex);
            // Clear must report the items it removed, here just c.
            Assert.Equal(new object[] { "c" }, events[4].OldItems.Cast<object>());
        }

        [Fact]
        public void NotifyCollection_AssigningTheSameValueRaisesNothing()
        {
            var collection = new NotifyCollection<string>();
            collection.Add("a");
            var events = Record(collection);

            // Writing the value already in the slot is treated as no change.
            collection[0] = "a";

            Assert.Empty(events);
        }

        [Fact]
        public void NotifyDictionary_RaisesAddReplaceAndRemoveWithPairs()
        {
            var dictionary = new NotifyDictionary<string, int>();
            var events = Record(dictionary);

            dictionary.Add("one", 1);
            dictionary["one"] = 11;
            Assert.True(dictionary.Remove("one"));

            Assert.Equal(new[] { NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Replace, NotifyCollectionChangedAction.Remove }, events.Select(e => e.Action).ToArray());
            // Dictionary events carry whole key/value pairs, so the replace event shows both the
            // old pair with 1 and the new pair with 11.
            Assert.Equal(new KeyValuePair<string, int>("one", 1), events[0].NewItems[0]);
            Assert.Equal(new KeyValuePair<string, int>("one", 1), events[1].OldItems[0]);
            Assert.Equal(new KeyValuePair<string, int>("one", 11), events[1].NewItems[0]);
            Assert.Equal(new KeyValuePair<string, int>("one", 11), events[2].OldItems[0]);
            Assert.Equal(0, dictionary.Count);
        }

        [Fact]
        public void NotifyDictionary_RefusesDuplicateKeyWithoutEvent()
        {
            var dictionary = new NotifyDictionary<string, int>();
            dictionary.Add("one", 1);
            var events = Record(dictionary);

            Assert.Throws<ArgumentException>(() => dictionary.Add("one", 2));
            // Neither a duplicate Add nor setting a missing key may add an entry, and setting a
            // missing key is expected to throw IndexOutOfRangeException instead of inserting.
            Assert.Throws<IndexOutOfRangeException>(() => dictionary["two"] = 2);

            Assert.Empty(events);
            // The failed Add must leave the original value 1 in place.
            Assert.Equal(1, dictionary["one"]);
        }

        [Fact]
        public void NotifyKeyedCollection_RaisesEventsAndFindsByKey()
        {
            var collection = new ItemCollection();
            var events = Record(collection);
            var a = new Item("a");
            var b = new Item("b");

            collection.Add(a);
            collection.Add(b);
            Assert.Same(b, collection["b"]);
            // A second item with key a is refused, and since the event list below holds only four
            // actions, the refusal raises no event.
            Assert.Throws<ArgumentException>(() => collection.Add(new Item("a")));
            Assert.True(collection.Remove("a"));
            collection.Clear();

            Assert.Equal(new[] { NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Remove, NotifyCollectionChangedAction.Clear }, events.Select(e => e.Action).ToArray());
            Assert.Same(b, events[1].NewItems[0]);
            Assert.Equal(1, events[1].NewStartingIndex);
            Assert.Same(a, events[2].OldItems[0]);
            Assert.Equal(0, events[2].OldStartingIndex);
            // After a is removed only b is left, so Clear reports b, and lookups by its key then
            // fail.
            Assert.Same(b, events[3].OldItems[0]);
            Assert.Throws<KeyNotFoundException>(() => collection["b"]);
        }

        [Fact]
        public void NotifyKeyedCollection_SetByKeyRefusesAnItemWithAnotherKey()
        {
            var collection = new ItemCollection();
            collection.Add(new Item("a"));
            var replacement = new Item("a");
            var events = Record(collection);

            // Setting by key requires the new item to carry that key, so an item keyed b stored
            // under a must throw without raising an event.
            Assert.Throws<ArgumentException>(() => collection["a"] = new Item("b"));
            collection["a"] = replacement;

            Assert.Same(replacement, collection["a"]);
            // A same-key replacement succeeds and produces exactly one Replace event.
            Assert.Equal(NotifyCollectionChangedAction.Replace, Assert.Single(events).Action);
        }
    }
}
