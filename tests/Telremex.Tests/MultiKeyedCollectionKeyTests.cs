/*
 * Checks how reference keys in MultiKeyValuePairCollection follow their item under the
 * collection's comparer, and what Keys and AllKeys list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telremex.Collections.Generic;
using Xunit;

namespace Telremex.Tests
{
    public class MultiKeyedCollectionKeyTests
    {
        [Fact]
        public void MultiKeyedCollection_ReferenceKeysFollowTheCollectionsComparer()
        {
            var removed = new MultiKeyValuePairCollection<string, string>(StringComparer.OrdinalIgnoreCase);
            removed.Add("p1", "Ann");
            removed.AddRefKey("p1", 42);
            // The case-insensitive comparer lets "P1" remove p1, and the reference key must go
            // with it, so re-adding p1 as Bob must not revive 42.
            Assert.True(removed.Remove("P1"));
            Assert.False(removed.ContainsRefKey(42));
            removed.Add("p1", "Bob");
            Assert.Throws<KeyNotFoundException>(() => removed[(object)42]);

            var replaced = new MultiKeyValuePairCollection<string, string>(StringComparer.OrdinalIgnoreCase);
            replaced.Add("p1", "Ann");
            replaced.AddRefKey("p1", 42);
            // Replacing the pair through Index with a key that is equal under the comparer keeps
            // the reference key attached, and 42 now resolves to the new value.
            replaced.Index[0] = new KeyValuePair<string, string>("P1", "Ann Lee");
            Assert.True(replaced.ContainsRefKey(42));
            Assert.Equal("Ann Lee", replaced[(object)42].Value);
        }

        [Fact]
        public void MultiKeyedCollection_KeysListsStoredItemsBelowTheDictionaryThreshold()
        {
            // With a null comparer and -1 as the second argument, Keys must list the primary keys
            // in insertion order, and AllKeys must append reference key 10 after them.
            var linear = new MultiKeyValuePairCollection<string, int>(null, -1);
            linear.Add("a", 1);
            linear.Add("b", 2);
            linear.AddRefKey("a", 10);

            Assert.Equal(new[] { "a", "b" }, linear.Keys.ToArray());
            Assert.Equal(new object[] { "a", "b", 10 }, linear.AllKeys.Cast<object>().ToArray());
        }
    }
}
