using Evtenia.Management;
using Evtenia.Management.Collections;
using Evtenia.Management.Utils;
using Xunit;

namespace Evtenia.Tests
{
    /// <summary>
    /// The core pieces of Evtenia.Management through its own classes: contracts, the serialised string dictionary and the
    /// password obfuscator.
    /// </summary>
    public class CoreTests
    {
        [Fact]
        public void FailedRequiresThrowsDesignByContractException()
        {
            // StringDictionary.Add requires a key.
            Assert.Throws<DesignByContractException>(() => new StringDictionary().Add(null, "value"));
        }

        [Fact]
        public void StringDictionaryRoundTripsThroughSerialisedDictionaryScribe()
        {
            var dictionary = new StringDictionary();
            dictionary.Add("Server", "mgmt01");
            dictionary.Add("Port", "8194");
            // A null value is allowed, unlike a null key, so the copy must report the key as
            // present while its item stays null.
            dictionary.Add("Empty", null);

            var copy = new StringDictionary();
            copy.Deserialize(dictionary.Serialize());

            Assert.Equal(3, copy.Count);
            Assert.Equal("mgmt01", copy.ItemAt("Server"));
            Assert.Equal("8194", copy.ItemAt("Port"));
            Assert.True(copy.ContainsKey("Empty"));
            Assert.Null(copy.ItemAt("Empty"));
        }

        [Fact]
        public void ObfuscatorObfuscatesAndDeobfuscatesAPassword()
        {
            const string password = "Pa55wörd;with=odd chars";

            // The round trip covers a non-ASCII letter, a space and the ';' and '=' characters.
            string stored = Obfuscator.Obfuscate(password);

            // Only the difference from the input and the exact reversal are checked, not any
            // particular stored form.
            Assert.NotEqual(password, stored);
            Assert.Equal(password, Obfuscator.Deobfuscate(stored));
        }
    }
}
