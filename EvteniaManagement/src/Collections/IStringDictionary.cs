using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Collections
{
    /// <summary>
    /// IStringDictionary defines a method contract for
    /// case insensitive string dictionaries.
    /// </summary>
    [Guid("1791b3da-e362-4918-87c8-ca397f7e33c2")]
    [ComVisible(true)]
    public interface IStringDictionary : IEnumerable, IHashableObject
    {
        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <value>The count.</value>
        Int32 Count { get; }

        /// <summary>
        /// Gets the keys.
        /// </summary>
        /// <value>The keys.</value>
        IStringCollection Keys { get; }

        /// <summary>
        /// Gets the values.
        /// </summary>
        /// <value>The values.</value>
        IStringCollection Values { get; }

        /// <summary>
        /// Adds the string at the key.
        /// </summary>
        /// <param name="keyArg">The key arg.</param>
        /// <param name="valueArg">The value arg.</param>
        void Add(String keyArg, String valueArg);

        /// <summary>
        /// Clears this instance.
        /// </summary>
        void Clear();

        /// <summary>
        /// Determines whether this instance contains the specified key arg.
        /// </summary>
        /// <param name="keyArg">The key arg.</param>
        /// <returns>True if this instance contains the key specified.</returns>
        Boolean ContainsKey(String keyArg);

        /// <summary>
        /// Determines whether this instance contains the specified value arg.
        /// </summary>
        /// <param name="valueArg">The value arg.</param>
        /// <returns>True if this instance contains the value specified.</returns>
        Boolean ContainsValue(String valueArg);

        /// <summary>
        /// Removes the specified key arg.
        /// </summary>
        /// <param name="keyArg">The key arg.</param>
        void Remove(String keyArg);

        /// <summary>
        /// Gets the item at.
        /// </summary>
        /// <param name="keyArg">The index arg.</param>
        /// <returns>The element at the specified key.</returns>
        String ItemAt(String keyArg);

        /// <summary>
        /// Sets at.
        /// </summary>
        /// <param name="keyArg">The key arg.</param>
        /// <param name="valueArg">The value arg.</param>
        void SetAt(String keyArg, String valueArg);

        /// <summary>
        /// Serializes the to an INI style format.
        /// </summary>
        /// <returns>The INI style string.</returns>
        String Serialize();

        /// <summary>
        /// Deserializes an IStringDictionary instance from the specified content arg string.
        /// </summary>
        /// <param name="contentArg">The content arg.</param>
        void Deserialize(String contentArg);

        /// <summary>
        /// Deserializes an IStringDictionary instance from the specified content arg stream.
        /// </summary>
        /// <param name="contentArg">The content arg.</param>
        void Deserialize(Stream contentArg);
    }
}
