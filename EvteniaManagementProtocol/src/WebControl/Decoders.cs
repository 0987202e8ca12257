/*
 * Builds a keyed set of web control event decoders, one for each of three enumerations: event
 * subtype, action and reason. The constructor fills a dictionary from private factory methods.
 * Each factory adds named codes to a Decoder, asserts that the item count matches the enum, and
 * registers it under the Decoder's MatchingEnumeration. The indexer is the only way to read a
 * decoder back.
 */
using System;
using System.Collections.Generic;

namespace Evtenia.Management.Protocol.WebControl
{
    public class Decoders
    {
        private readonly Dictionary<Enumerations, Decoder> decoders = new Dictionary<Enumerations, Decoder>();

        public Decoders()
        {
            CreateSubTypeDecoder();
            CreateActionDecoder();
            CreateReasonDecoder();
        }

        public Decoder this[Enumerations index]
        {
            get
            {
                Decoder result;
                // TryGetValue leaves result null for an unknown key, and that null is turned into
                // an ArgumentException naming the key.
                decoders.TryGetValue(index, out result);
                if (result == null)
                {
                    throw new ArgumentException(string.Format("Decoder with name {0} does not exsit", index));
                }

                return result;
            }
        }

        private void AddNew(Decoder d)
        {
            // Dictionary.Add throws if two decoders report the same MatchingEnumeration, so each
            // enumeration can be registered only once.
            decoders.Add(d.MatchingEnumeration, d);
        }

        private void CreateSubTypeDecoder()
        {
            Decoder decoder = new Decoder(Enumerations.WebControlEventSubtype);
            
            Type saveType = typeof(EventSubType);
            decoder.AddDecodingItem(Enum.GetName(typeof(EventSubType), EventSubType.webFiltering), 1);
            decoder.AddDecodingItem(Enum.GetName(typeof(EventSubType), EventSubType.webControl), 2);

            // Requires exactly one enum value to have no decoding item. Adding an enum member
            // without a matching AddDecodingItem call trips this check.
            Contract.Assert(Enum.GetValues(saveType).Length - 1 == decoder.ItemCount(), "The number of enum values is different form the number of decoding items: " + saveType.Name);

            AddNew(decoder);
        }

        private void CreateActionDecoder()
        {
            Decoder decoder = new Decoder(Enumerations.WebControlEventAction);
            
            Type saveType = typeof(EventAction);
            // Action codes are 1, 2 and 4, so EventAction must have four values for the assertion
            // below to hold. The reason decoder uses the same codes.
            decoder.AddDecodingItem(Enum.GetName(saveType, EventAction.blocked), 1);
            decoder.AddDecodingItem(Enum.GetName(saveType, EventAction.warned), 2);
            decoder.AddDecodingItem(Enum.GetName(saveType, EventAction.proceeded), 4);

            Contract.Assert(Enum.GetValues(saveType).Length - 1 == decoder.ItemCount(), "The number of enum values is different form the number of decoding items: " + saveType.Name);

            AddNew(decoder);
        }

        private void CreateReasonDecoder()
        {
            Decoder decoder = new Decoder(Enumerations.WebControlEventReason);
            Type saveType = typeof(EventReason);
            decoder.AddDecodingItem(Enum.GetName(saveType, EventReason.risk), 1);
            decoder.AddDecodingItem(Enum.GetName(saveType, EventReason.category), 2);
            decoder.AddDecodingItem(Enum.GetName(saveType, EventReason.blocklist), 4);
            
            Contract.Assert(Enum.GetValues(saveType).Length - 1 == decoder.ItemCount(), "The number of enum values is different form the number of decoding items: " + saveType.Name);
            
            AddNew(decoder);
        }
    }
}
