/*
 * Holds a name-to-number table tied to one Enumerations value, filled through AddDecodingItem and
 * read through the string indexer.
 */
using System.Collections.Generic;

namespace Evtenia.Management.Protocol
{
    public class Decoder
    {
        private readonly Enumerations matchingEnumeration;
        private readonly Dictionary<string, int> decodingTable = new Dictionary<string, int>();

        public Decoder(Enumerations matchingEnumeration)
        {
            this.matchingEnumeration = matchingEnumeration;
        }

        public Enumerations MatchingEnumeration
        {
            get
            {
                return matchingEnumeration;
            }
        }

        /// <summary>
        /// Returns 0 both for a null name and for a name never added, so callers cannot tell an
        /// entry stored as 0 from a missing one.
        /// </summary>
        public int this[string valueName]
        {
            get
            {
                int matchingValue = 0;
                if (valueName != null)
                {
                    decodingTable.TryGetValue(valueName, out matchingValue);
                }
                return matchingValue;
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate or null name, so each name can be registered only
        /// once.
        /// </summary>
        public void AddDecodingItem(string name, int value)
        {
            decodingTable.Add(name, value);
        }

        public int ItemCount()
        {
            return decodingTable.Count;
        }
    }
}
