using System.Security.Cryptography;
using System.Text;


namespace Evtenia.Management.Security
{
    /// <summary>
    /// Holds confidential data.
    /// </summary>
    
    /// <remarks>
    /// NOTE:
    /// Use the Secret class to hold confidential data so that a memory dump
    /// of your program will not expose secret information such as passwords.
    /// This conpares to using a normal string which is stored as plain text.
    /// Any secret strings will be obfuscated while in memory.
    /// </remarks>
    public class Secret : ValueObject
    {
        /// <summary>
        /// The secret data.
        /// </summary>
		private byte[] encrypted;

        /// <summary>
        /// We need to hold on to this entropy so we can decrypt the data later.
        /// </summary>
        private byte[] entropy;

        /// <summary>
        /// The hash of our encrypted data.
        /// </summary>
        private Hash hash;

        public Secret(string str)
        {
            Contract.Requires(str != null);

            // A fresh random GUID per instance, so identical strings encrypt to different bytes
            // and have different hashes.
            entropy = System.Guid.NewGuid().ToByteArray();
            // Machine scope lets any process on this computer unprotect the bytes; the data cannot
            // be decrypted on another machine.
            encrypted = ProtectedData.Protect(Encoding.Unicode.GetBytes(str), entropy, DataProtectionScope.LocalMachine);
            // The hash is over the ciphertext, so two Secrets holding the same text do not compare
            // equal.
            hash = Hasher.GetHash(encrypted);
        }

        /// <summary>
        /// Property <c>String</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public string String
        {
            get
            {
                // Decrypts on every read; a plaintext string is created each time the value is
                // needed.
                return Encoding.Unicode.GetString(ProtectedData.Unprotect(encrypted, entropy, DataProtectionScope.LocalMachine));
            }
        }

        /// <summary>
        /// Method <c>GetObjectHash</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public override Hash GetObjectHash()
        {
            return hash;
        }
    }
}
