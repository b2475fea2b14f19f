/*
 * Exercises four Telremex collection types through their add, lookup, duplicate-refusal and remove
 * paths. Each test builds a small collection and checks its state after every step. The nested
 * Person and PersonCollection types give MultiKeyedCollection a concrete item whose Id serves as
 * the primary key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telremex.Collections.Generic;
using Xunit;

namespace Telremex.Tests
{
    public class KeyedCollectionTests
    {
        private sealed class Person
        {
            public Person(string id, string name) { Id = id; Name = name; }
            public string Id { get; }
            public string Name { get; }
        }

        /// <summary>
        /// The subclass supplies the primary key for each item, which is its Id, so two people with
        /// the same Id clash whatever their names.
        /// </summary>
        private sealed class PersonCollection : MultiKeyedCollection<string, Person>
        {
            protected override string GetKeyForItem(Person item) { return item.Id; }
        }

        [Fact]
        public void KeyedLinkedList_AddsFindsByKeyRefusesDuplicateKeyAndRemoves()
        {
            var list = new KeyedLinkedList<string, int>();
            list.AddLast("a", 1);
            list.AddLast("b", 2);

            Assert.Equal(2, list["b"]);
            // Adding a second node under an existing key must throw rather than overwrite, so "a"
            // stays mapped to 1.
            Assert.Throws<ArgumentException>(() => list.AddLast("a", 3));

            Assert.True(list.Remove("a"));
            Assert.Equal(new[] { "b" }, list.Keys);
            // With one node left, First and Last must be the same node, showing that removal
            // relinked both ends.
            Assert.Same(list.First, list.Last);
        }

        [Fact]
        public void UniqueLinkedList_AddsFindsRefusesDuplicateAndRemoves()
        {
            var list = new UniqueLinkedList<string>();
            list.Add("x");
            list.Add("y");
            list.Add("z");

            Assert.Equal("y", list.Find("y").Value);
            Assert.Throws<ArgumentException>(() => list.Add("y"));

            Assert.True(list.Remove("y"));
            Assert.Null(list.Find("y"));
            Assert.Equal(new[] { "x", "z" }, list.ToArray());
            Assert.Equal(2, list.Count);
        }

        [Fact]
        public void UniqueCollection_AddsFindsRefusesDuplicateAndRemoves()
        {
            var collection = new UniqueCollection<string>();
            collection.Add("a");
            collection.Add("b");

            Assert.True(collection.Contains("b"));
            Assert.Equal("b", collection[1]);
            Assert.Throws<ArgumentException>(() => collection.Add("a"));
            Assert.Throws<ArgumentException>(() => collection[1] = "a");

            Assert.True(collection.Remove("a"));
            Assert.Equal(new[] { "b" }, collection.ToArray());
        }

        [Fact]
        public void MultiKeyedCollection_FindsByPrimaryAndReferenceKeyRefusesDuplicateAndRemoves()
        {
            var people = new PersonCollection();
            var ann = new Person("p1", "Ann");
            people.Add(ann);
            people.Add(new Person("p2", "Bob"));
            // Attaches the extra key 42 to the item stored under primary key p1, so Ann becomes
            // reachable in two ways.
            people.AddRefKey("p1", 42);

            Assert.Same(ann, people["p1"]);
            Assert.Same(ann, people[(object)42]);
            Assert.Throws<ArgumentException>(() => people.Add(new Person("p1", "Other")));
            // A reference key can belong to only one item, so linking 42 to p2 while it points at
            // p1 must throw.
            Assert.Throws<ArgumentException>(() => people.AddRefKey("p2", 42));

            Assert.True(people.Remove("p1"));
            // Removing the item must also drop its reference keys, so 42 no longer resolves.
            Assert.False(people.ContainsRefKey(42));
            Assert.Throws<KeyNotFoundException>(() => people[(object)42]);
            Assert.Equal(1, people.Count);
        }
    }
}
