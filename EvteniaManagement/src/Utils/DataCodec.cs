using System;
using System.Text;

namespace Evtenia.Management.Utils
{
    /// <summary>
    /// Reversible encoding of stored data such as passwords, used by <see cref="Obfuscator"/>.
    /// The text is turned into bytes with the given encoding and the bytes are written as
    /// base64. This keeps the stored value printable; it is an encoding, not encryption.
    /// </summary>
    public static class DataCodec
    {
        /// <summary>
        /// Encodes <paramref name="data"/>: the bytes of the text in <paramref name="encoding"/>,
        /// as base64.
        /// </summary>
        public static string Encode(string data, Encoding encoding)
        {
            Contract.Requires(data != null);
            Contract.Requires(encoding != null);

            return Convert.ToBase64String(encoding.GetBytes(data));
        }

        /// <summary>
        /// Decodes text made by <see cref="Encode"/> with the same encoding. Input that is not
        /// base64 throws a <see cref="FormatException"/>.
        /// </summary>
        public static string Decode(string data, Encoding encoding)
        {
            Contract.Requires(data != null);
            Contract.Requires(encoding != null);

            return encoding.GetString(Convert.FromBase64String(data));
        }
    }
}
