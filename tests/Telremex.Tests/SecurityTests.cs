/*
 * Tests a dictionary that limits which operations it allows, plus two crypto wrappers. The
 * dictionary tests run add, remove, clear and indexer writes before and after Lock. They show that
 * limits apply only once the dictionary is locked, and that the key and value views track the
 * entries. The crypto tests compare a fixed digest and round-trip text through a new key pair.
 */
using System;
using System.Linq;
using Telremex.Collections.Security;
using Telremex.Security.Cryptography;
using Xunit;

namespace Telremex.Tests
{
    public class SecurityTests
    {
        [Theory]
        [InlineData(CollectionAccess.Read, "none")]
        [InlineData(CollectionAccess.Read | CollectionAccess.Add, "add")]
        [InlineData(CollectionAccess.Read | CollectionAccess.Remove, "remove")]
        [InlineData(CollectionAccess.Read | CollectionAccess.Clear, "clear")]
        public void DictionaryAccessControl_LockedAllowsOnlyTheGrantedOperation(CollectionAccess granted, string allowed)
        {
            // Read alone is granted in the "none" case, yet this Add succeeds: access is enforced
            // only after Lock.
            var dictionary = new DictionaryAccessControl<string, int>(granted);
            dictionary.Add("a", 1);
            dictionary.Lock();

            // Operations run in this order, so "add" inserts "b" before "remove" deletes "a"; for
            // Read | Remove, add throws, remove succeeds and clear throws.
            foreach (string operation in new[] { "add", "remove", "clear" })
            {
                // The cast on the last lambda gives the conditional expression the type Action,
                // which the other branches convert to.
                Action act = operation == "add" ? () => dictionary.Add("b", 2)
                    : operation == "remove" ? () => dictionary.Remove("a")
                    : (Action)(() => dictionary.Clear());
                if (operation == allowed)
                    act();
                else
                    Assert.Throws<AccessViolationException>(act);
            }
        }

        [Fact]
        public void DictionaryAccessControl_KeysAndValuesFollowTheEntries()
        {
            var dictionary = new DictionaryAccessControl<string, int>(CollectionAccess.Read);
            dictionary.Add("a", 1);
            dictionary.Add("b", 2);
            dictionary.Remove("a");

            // Select enumerates the view; the later test uses ToArray and ToList, which copy
            // through CopyTo when the view is an ICollection<T>.
            Assert.Equal(new[] { "b" }, dictionary.Keys.Select(k => k).ToArray());
            Assert.Equal(new[] { 2 }, dictionary.Values.Select(v => v).ToArray());

            dictionary.Clear();
            Assert.Equal(0, dictionary.Keys.Count);
        }

        [Fact]
        public void DictionaryAccessControl_KeysAndValuesCopyToArrays()
        {
            var dictionary = new DictionaryAccessControl<string, int>(CollectionAccess.Read);
            dictionary.Add("a", 1);
            dictionary.Add("b", 2);
            dictionary.Lock();

            Assert.Equal(new[] { "a", "b" }, dictionary.Keys.ToArray());
            Assert.Equal(new[] { 1, 2 }, dictionary.Values.ToList());

            var values = new int[3];
            // Copying from index 1 leaves slot 0 at its default, giving { 0, 1, 2 }.
            dictionary.Values.CopyTo(values, 1);
            Assert.Equal(new[] { 0, 1, 2 }, values);
        }

        [Fact]
        public void DictionaryAccessControl_ValuesFollowAValueSetThroughTheIndexer()
        {
            // Change is what permits the indexer write after Lock.
            var dictionary = new DictionaryAccessControl<string, int>(CollectionAccess.Read | CollectionAccess.Change);
            dictionary.Add("a", 1);
            dictionary.Add("b", 2);
            dictionary.Lock();

            dictionary["b"] = 20;

            Assert.Equal(20, dictionary["b"]);
            Assert.Equal(new[] { 1, 20 }, dictionary.Values.Select(v => v).ToArray());
        }

        [Fact]
        public void DictionaryAccessControl_AddingAKeyTwiceThrowsAndKeepsTheFirstEntry()
        {
            var dictionary = new DictionaryAccessControl<string, int>(CollectionAccess.Read);
            dictionary.Add("a", 1);

            Assert.Throws<ArgumentException>(() => dictionary.Add("a", 2));

            Assert.Equal(1, dictionary.Count);
            Assert.Equal(1, dictionary["a"]);
            // Remove reports true because the key was present.
            Assert.True(dictionary.Remove("a"));
            Assert.False(dictionary.ContainsKey("a"));
        }

        [Fact]
        public void MD5_EncryptToString_GivesTheKnownDigest()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", new MD5().EncryptToString("abc"));
        }

        [Fact]
        public void RSA_NewKeyEncryptThenDecryptRoundTrips()
        {
            RSA rsa = RSA.CreateNewKey();

            string cipher = rsa.EncryptToBase64String("secret text");

            Assert.NotEqual("secret text", cipher);
            Assert.Equal("secret text", rsa.DecryptFromBase64StringToString(cipher));
        }

        [Fact]
        public void RSA_PublicKeyOnlyCannotDecrypt()
        {
            RSA owner = RSA.CreateNewKey();
            // Exported with false, the key handed to sender is expected to lack the private part.
            RSA sender = RSA.CreateFromKey(owner.GetRSAXMLKey(false));

            string cipher = sender.EncryptToBase64String("secret text");

            // xUnit's Assert.Throws<Exception> passes only for that exact type, not a subclass.
            Assert.Throws<Exception>(() => sender.DecryptFromBase64StringToString(cipher));
            Assert.Equal("secret text", owner.DecryptFromBase64StringToString(cipher));
        }
    }
}
