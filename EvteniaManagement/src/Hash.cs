/*
 * Holds a 16-byte hash as four ints, so equality and hashing compare integers rather than arrays;
 * bytes enter through the array constructor and leave through Value, which ToString renders as
 * hex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace Evtenia.Management
{
    /// <summary>
    /// Represents a cryptographically secure hash function value.
    /// </summary>
    public struct Hash : IEquatable<Hash>
    {
        /// <summary>
        /// Built through the byte-array constructor, so its initializer must hold exactly MaxSize
        /// bytes.
        /// </summary>
        public static Hash NullHash = new Hash (new byte [MaxSize] { 0xde, 0xad, 0xbe, 0xef, 0xde, 0xad, 0xbe, 0xef, 0xde, 0xad, 0xbe, 0xef, 0xde, 0xad, 0xbe, 0xef });

        /// <summary>
        /// Creates a new instance of the <c>Hash</c> struct containing the specified hash value.
        /// </summary>
        /// <param name="other">The hash value to copy.</param>
        public Hash (Hash other)
        {
            int1 = other.int1;
            int2 = other.int2;
            int3 = other.int3;
            int4 = other.int4;
        }

        public Hash (byte [] value)
        {
            Contract.Requires (value != null);
            Contract.Requires (value.Length == MaxSize);

            // Bytes 0-3 become int1, bytes 4-7 become int2, and so on, read in the machine's byte
            // order by BitConverter; Value writes them back in the same order, so a round trip
            // returns the original array.
            int1 = BitConverter.ToInt32 (value, 0);
            int2 = BitConverter.ToInt32 (value, 4);
            int3 = BitConverter.ToInt32 (value, 8);
            int4 = BitConverter.ToInt32 (value, 12);
        }
        /// <summary>
        /// Gets hash function output in form of a byte array.
        /// </summary>

        public byte [] Value
        {
            get
            {
                byte [] bytes = new byte [MaxSize];

                // The stream is sized for all 16 bytes, and each int contributes four bytes in the
                // order int1 to int4.
                using (MemoryStream ms = new MemoryStream (MaxSize))
                {
                    ms.Write (BitConverter.GetBytes (int1), 0, 4);
                    ms.Write (BitConverter.GetBytes (int2), 0, 4);
                    ms.Write (BitConverter.GetBytes (int3), 0, 4);
                    ms.Write (BitConverter.GetBytes (int4), 0, 4);

                    ms.ToArray ().CopyTo (bytes, 0);
                }

                return bytes;
            }
        }

        public static bool operator == (Hash first, Hash second)
        {
            return first.Equals (second);
        }

        public static bool operator != (Hash first, Hash second)
        {
            return !first.Equals (second);
        }

        public override bool Equals (object obj)
        {
            // Null or any non-Hash object is unequal; a boxed Hash is unboxed and compared field
            // by field.
            if (!(obj is Hash))
                return false;
            Hash hash = (Hash) obj;
            return Equals (hash);
        }

        public override string ToString ()
        {
            StringBuilder sb = new StringBuilder ();

            byte [] bytes = Value;

            // Each byte becomes two lowercase hex digits, so a hash always prints as 32
            // characters.
            for (int i = 0; i < bytes.Length; i++)
            {
                sb.Append (bytes [i].ToString ("x2"));
            }

            return (sb.ToString ());
        }

        public override int GetHashCode ()
        {
            // Equal hashes have equal fields, so the XOR of the four ints keeps GetHashCode
            // consistent with Equals.
            return int1 ^ int2 ^ int3 ^ int4;
        }

        #region IEquatable<Hash> Members

        public bool Equals (Hash other)
        {
            if (int1 != other.int1 || int2 != other.int2 || int3 != other.int3 || int4 != other.int4)
                return false;

            return true;
        }

        #endregion

        /// <summary>
        /// Represents an empty hash value.
        /// </summary>
        public static Hash EmptyHash;

        /// <summary>
        /// Maximum size of the hash, in bytes.
        /// </summary>
        public const int MaxSize = 16;

        int int1;
        int int2;
        int int3;
        int int4;
    }
}
