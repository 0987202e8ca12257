using System;
using System.Text;

namespace Evtenia.Management.Utils
{
    /// <summary>
    /// Obfuscates and deobfuscates string data.
    /// </summary>
    public class Obfuscator
    {
        /// <summary>
        /// Method <c>Deobfuscate</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public static String Deobfuscate(String data)
        {
            Contract.Requires(data != null);
            // UTF-8 is fixed for both directions so encoded text decodes the same way.
            return Deobfuscate(data, Encoding.UTF8);
        }

        /// <summary>
        /// Method <c>Deobfuscate</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        private static String Deobfuscate(String data, Encoding encoding)
        {
            Contract.Requires(data != null);
            Contract.Requires(encoding != null);
            try
            {
                return DataCodec.Decode(data, encoding);
            }
            catch (Exception exception)
            {
                throw new ObfuscationErrorException(String.Format(
                    "Failed to deobfuscate data. Exception {0}", exception));
            }
        }

        /// <summary>
        /// Method <c>Obfuscate</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public static String Obfuscate(String data)
        {
            Contract.Requires(data != null);
            return Obfuscate(data, Encoding.UTF8);
        }

        /// <summary>
        /// Method <c>Obfuscate</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        private static String Obfuscate(String data, Encoding encoding)
        {
            Contract.Requires(data != null);
            Contract.Requires(encoding != null);
            try
            {
                return DataCodec.Encode(data, encoding);
            }
            catch (Exception exception)
            {
                throw new ObfuscationErrorException(String.Format(
                    "Failed to obfuscate data. Exception {0}", exception));
            }
        }

        /// <summary>
        /// Method <c>TryDeobfuscate</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public static String TryDeobfuscate(String data, String defaultValue)
        {
            return TryDeobfuscate(data, defaultValue, Encoding.UTF8);
        }

        /// <summary>
        /// Method <c>TryDeobfuscate</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        private static String TryDeobfuscate(String data, String defaultValue, Encoding encoding)
        {
            String result = defaultValue;
            try
            {
                result = Deobfuscate(data, encoding);
            }
            catch (ObfuscationErrorException)
            {
            }
            return result;
        }
    }
}
