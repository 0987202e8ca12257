using System.IO;
using log4net;
using Microsoft.Win32;
using Evtenia.Management.Security;
using System;
using System.Collections.Generic;
using System.Text;

namespace Evtenia.Management.Services
{
    /// <summary>
    /// This sealed class is a secret store implementation that reads and writes secrets from and to the windows registry.
    /// </summary>
    public sealed class RegistrySecretStore : SecretStore
    {
        /// <summary>
        /// This constant define the special name of the private key in the registry where secrets are stored.
        /// </summary>
        private const string PrivateKeyName = "Private";

        /// <summary>
        /// Registry value under the management tools key that holds the packed sync settings. It
        /// sits beside the private key, not inside it.
        /// </summary>
        private const string SyncSettingsValueName = "SyncSettings";

        #region Logging
        /// <summary>
        /// This static read-only member defines the logging system.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(RegistrySecretStore));
        #endregion

        /// <summary>
        /// This private static member is used to lock access to the registry store.
        /// </summary>
        private static object locker = new object();

        #region Initialization
        /// <summary>
        /// Instantiate a Registry based secret store.
        /// </summary>
        public RegistrySecretStore()
        {
        }
        #endregion

        /// <summary>
        /// This static private method ensures the secret store key name exists.
        /// </summary>
        private static void EnsureSecretStoreKeyExists()
        {
            // The key is opened for write so that the private subkey can be created on first use.
            using (RegistryKey eemKey = RegistryUtils.GetManagementToolsKey(true))
            {
                Contract.Assert(eemKey != null);
                // Registry key names are case-insensitive, so the lookup compares lower-cased
                // names to avoid creating a duplicate key.
                List<string> eemSubKeys = new List<string>(eemKey.GetSubKeyNames());
                if (!(eemSubKeys.Exists(delegate(string match)
                    {
                        return RegistrySecretStore.PrivateKeyName.ToLowerInvariant() == match.ToLowerInvariant();
                    }
                    )))
                {
                    // CreateSubKey also opens an existing key, so a race here would not fail. The
                    // check only avoids a needless write.
                    eemKey.CreateSubKey(PrivateKeyName);
                    eemKey.Flush();
                }
                eemKey.Close();
            }
        }

        #region SecretStore Members

        /// <summary>
        /// This private method reads a secret from a transient or registry location. 
        /// </summary>
        /// <param name="ticket">A required reference to a secure ticket that the secret is known by.</param>
        /// <returns>True if the secret is known, false otherwise.</returns>
        internal override bool IsKnownSecret(string ticket)
        {
            Contract.Requires(!String.IsNullOrEmpty(ticket));
            // One static lock serves all instances, so every read and write of the private key is
            // serialized within the process.
            lock (locker) // make this a thread-safe critical section.
            {
                bool knownSecret = false;
                // Callers may run before any secret was saved, and OpenSubKey returns null for a
                // missing key.
                EnsureSecretStoreKeyExists();
                using (RegistryKey eemKey = RegistryUtils.GetManagementToolsKey(false))
                {
                    Contract.Assert(eemKey != null);
                    using (RegistryKey privateKey = eemKey.OpenSubKey(PrivateKeyName))
                    {
                        Contract.Assert(privateKey != null);
                        try
                        {
                            // GetValueKind throws when the value does not exist. The catch below
                            // turns that into "not known".
                            RegistryValueKind valueKind = privateKey.GetValueKind(ticket);
                            if (valueKind != RegistryValueKind.Binary)
                            {
                                knownSecret = false;
                            }
                            else
                            {
                                byte[] encryptedData = (byte[])privateKey.GetValue(ticket, new Byte[] { });
                                // A binary value of zero length counts as unknown, the same as a
                                // missing value.
                                knownSecret = ((encryptedData != null) && (encryptedData.Length > 0));
                            }
                        }
                        catch (Exception)
                        {
                            // if we can't find it, it's not known.
                            knownSecret = false;
                        }
                        privateKey.Close();
                    }
                    eemKey.Close();
                }
                return knownSecret;
            }
        }

        /// <summary>
        /// This private member function is used to load a secret from the store.
        /// </summary>
        /// <param name="ticket">A required reference to the secret ticket.</param>
        /// <returns>When the function executes successfully the secret is returned.</returns>
        /// <exception cref="ArgumentNullException">If any argument is a null reference, an exception is thrown.</exception>
        /// <exception cref="InvalidOperationException">If the store could not be accessed, an exception is thrown.</exception>
        /// <exception cref="InvalidOperationException">If the store is corrupt, an exception is thrown."/></exception>
        internal override Secret LoadSecret(string ticket)
        {
            Contract.Requires(!String.IsNullOrEmpty(ticket));
            Secret secret = null;
            lock (locker) // make this a thread-safe critical section.
            {
                EnsureSecretStoreKeyExists();
                using (RegistryKey eemKey = RegistryUtils.GetManagementToolsKey(false))
                {
                    Contract.Assert(eemKey != null);
                    using (RegistryKey privateKey = eemKey.OpenSubKey(PrivateKeyName))
                    {
                        Contract.Assert(privateKey != null);
                        try
                        {
                            RegistryValueKind valueKind = privateKey.GetValueKind(ticket);
                            if (valueKind != RegistryValueKind.Binary)
                            {
                                log.ErrorFormat("The secret store registry value {0}\\{1} must be of type REG_BINARY.", privateKey.ToString(), ticket);
                                throw new InvalidOperationException("The secret store is corrupt.");
                            }

                            // The value kind was checked above, so the cast cannot fail. A missing
                            // value is already thrown by GetValueKind, not given the empty
                            // default.
                            secret = DecryptSecret((byte[])privateKey.GetValue(ticket, new Byte[] { }), SecretStore.AdditionalEntropy, OutputSecretMethod.Read);
                        }
                        catch (Exception ex)
                        {
                            log.ErrorFormat("Unable to load the secret from the registry value {0}\\{1}. Got exception:\\n{2}", privateKey.ToString(), ticket, ex);
                            // Every failure, including a wrong value kind or a decryption error,
                            // comes out as one InvalidOperationException with the cause kept as
                            // the inner exception.
                            throw new InvalidOperationException("Unable to load the secret store.", ex);
                        }
                        privateKey.Close();
                    }
                    eemKey.Close();
                }
            }
            Contract.Ensures(secret != null);
            return secret;
        }

        /// <summary>
        /// This private virtual member function loads the secrets into a protected collection.
        /// </summary>
        /// <param name="secrets">A required reference to a protected secret collection.</param>
        /// <exception cref="ArgumentNullException">If any argument is a null reference, an exception is thrown.</exception>
        /// <exception cref="InvalidOperationException">If the store could not be accessed, an exception is thrown.</exception>
        /// <exception cref="InvalidOperationException">If the store is corrupt, an exception is thrown."/></exception>
        internal override void LoadSecrets(Secrets secrets, OutputSecretMethod outputMethod)
        {
            Contract.Requires(secrets != null);
            lock (locker) // make this a thread-safe critical section.
            {
                EnsureSecretStoreKeyExists();
                // The collection is emptied first, so it never mixes older entries with this load.
                // If a value fails partway, the entries already added stay in it.
                secrets.Clear();
                using (RegistryKey eemKey = RegistryUtils.GetManagementToolsKey(false))
                {
                    Contract.Assert(eemKey != null);
                    using (RegistryKey privateKey = eemKey.OpenSubKey(PrivateKeyName))
                    {
                        Contract.Assert(privateKey != null);
                        foreach (string ticket in privateKey.GetValueNames())
                        {
                            // Values whose names are not well-formed tickets, for example a stray
                            // value written by hand, are skipped silently rather than treated as
                            // corruption.
                            if (Secrets.IsValidTicket(ticket))
                            {
                                try
                                {
                                    RegistryValueKind valueKind = privateKey.GetValueKind(ticket);
                                    if (valueKind != RegistryValueKind.Binary)
                                    {
                                        log.ErrorFormat("The secret store registry value {0}\\{1} must be of type REG_BINARY.", privateKey.ToString(), ticket);
                                        throw new InvalidOperationException("The secret store is corrupt.");
                                    }

                                    string guid;
                                    switch (outputMethod)
                                    {
                                        case OutputSecretMethod.Export:
                                            // On export only the bare GUID part is kept. For
                                            // example, "BEGIN_SECURE_TICKET_" followed by 32 hex
                                            // digits and "_END_SECURE_TICKET" becomes the 32 hex
                                            // digits alone. SaveSecrets with Import puts the
                                            // delimiters back.
                                            guid = ticket.Substring(Secrets.StartTicketDelimiter.Length, Secrets.GuidLength);
                                            break;
                                        case OutputSecretMethod.Read:
                                            guid = ticket;
                                            break;
                                        default:
                                            throw new NotSupportedException("The secret output method is not supported.");
                                    }

                                    secrets.Add(new KeyValuePair<string, Secret>(guid, DecryptSecret((byte[])privateKey.GetValue(ticket, new Byte[] { }), SecretStore.AdditionalEntropy, outputMethod)));
                                }
                                catch (Exception ex)
                                {
                                    log.ErrorFormat("Unable to load the secret from the registry value {0}\\{1}. Got exception:\\n{2}", privateKey.ToString(), ticket, ex);
                                    throw new InvalidOperationException("Unable to load the secret store.", ex);
                                }
                            }
                        }
                        privateKey.Close();
                    }
                    eemKey.Close();
                }
            }
        }

        /// <summary>
        /// Builds the export form of the store: the sync settings from the packed binary value, and
        /// the secrets keyed by bare GUID. Empty groups are left null in the holder.
        /// </summary>
        internal override SecretsHolder LoadSecretsAndSyncSettings()
        {
            lock (locker) // make this a thread-safe critical section.
            {
                var settings = new List<NamedValue>();
                var sync     = new List<NamedValue>();

                using (RegistryKey eemKey = RegistryUtils.GetManagementToolsKey(false))
                {
                    byte[] syncData = new byte[0];

                    try
                    {
                        // A missing SyncSettings value makes GetValueKind throw IOException (or, under
                        // Mono, answer Unknown), which counts as "no sync settings". Other
                        // exceptions pass through.
                        RegistryValueKind valueKind = eemKey.GetValueKind(SyncSettingsValueName);
                        if (valueKind != RegistryValueKind.Binary && valueKind != RegistryValueKind.Unknown)
                        {
                            Console.WriteLine("The secret store registry value {0}\\{1} must be of type REG_BINARY.", eemKey.ToString(), SyncSettingsValueName);
                            throw new InvalidOperationException("The secret store is corrupt.");
                        }
                        // The "as" cast yields null only if the kind is not binary, and that case
                        // already threw above.
                        syncData = eemKey.GetValue(SyncSettingsValueName, new Byte[] { }) as byte[];
                    }
                    catch (IOException) { }

                    // Record layout, repeated to the end of the data: a 4-byte field id, a 4-byte
                    // length, then that many encrypted bytes. Integers use the machine byte order
                    // of BitConverter. For example, id 3 with 10 encrypted bytes takes 4 + 4 + 10
                    // = 18 bytes.
                    if (syncData.Length > 0)
                    {
                        int i = 0;
                        while (i < syncData.Length)
                        {
                            int fieldId = System.BitConverter.ToInt32(syncData, i);
                            i += 4;
                            int length = System.BitConverter.ToInt32(syncData, i);
                            i += 4;
                            // This guards against a length that runs past the end of the data. A
                            // truncated header of fewer than 8 bytes makes BitConverter throw
                            // instead.
                            if (i + length > syncData.Length) throw new InvalidOperationException("Bad AD sync settings data");
                            var encrypted = new byte[length];
                            System.Buffer.BlockCopy(syncData, i, encrypted, 0, length);
                            // Sync settings are decrypted with no extra entropy, unlike the
                            // private secrets. This must match the null entropy used in
                            // SaveSecretsAndSyncSettings.
                            var value = SecretStore.DecryptSecret(encrypted, null, OutputSecretMethod.Export);

                            var setting = new NamedValue();
                            setting.n = fieldId.ToString();
                            setting.v = value.String;
                            sync.Add(setting);
                            i += encrypted.Length;
                        }
                    }
                    eemKey.Close();
                }


                // load store settings
                var secrets = new Secrets();
                // This runs while the outer lock is still held. Re-entering the same Monitor on
                // one thread is allowed, so the nested lock does not deadlock.
                LoadSecrets(secrets, OutputSecretMethod.Export);
                for (int i = 0; i < secrets.Count;i++)
                {
                    var setting = new NamedValue();
                    setting.n = secrets[i].Key;
                    setting.v = secrets[i].Value.String;
                    settings.Add(setting);
                }

                var holder = new SecretsHolder();
                if (settings.Count > 0)
                    holder.ss = settings.ToArray();
                if (sync.Count > 0)
                    holder.sync = sync.ToArray();


                return holder;
            }
        }

        /// <summary>
        /// This internal function is the implementation of the save secret operation.
        /// </summary>
        /// <param name="ticket">A required reference to the secure ticket of the secret.</param>
        /// <param name="secret">A required reference to the secret to save.</param>
        /// <exception cref="ArgumentNullException">If any argument is a null reference, an exception is thrown.</exception>
        /// <exception cref="InvalidOperationException">If the store could not be accessed, an exception is thrown.</exception>
        internal override void SaveSecret(string ticket, Secret secret)
        {
            Contract.Requires(!String.IsNullOrEmpty(ticket));
            Contract.Requires(secret != null);
            lock (locker) // make this a thread-safe critical section.
            {
                EnsureSecretStoreKeyExists();
                using (RegistryKey eemKey = RegistryUtils.GetManagementToolsKey(true))
                {
                    Contract.Assert(eemKey != null);
                    // The private key is opened writable here. EnsureSecretStoreKeyExists above
                    // guarantees it exists, so OpenSubKey does not return null.
                    using (RegistryKey privateKey = eemKey.OpenSubKey(PrivateKeyName, true))
                    {
                        try
                        {
                            privateKey.SetValue(ticket, EncryptSecret(secret, SecretStore.AdditionalEntropy, InputSecretMethod.Write), RegistryValueKind.Binary);
                        }
                        catch (Exception ex)
                        {
                            log.ErrorFormat("Unable to save a secret to the registry value {0}\\{1}. Got exception:\\n{2}", privateKey.ToString(), ticket, ex);
                            throw new InvalidOperationException("Unable to save changes to the secret store.", ex);
                        }
                        privateKey.Flush();
                        privateKey.Close();
                    }
                    eemKey.Close();
                }
            }
        }

        /// <summary>
        /// This internal function is the implementation of the save secrets operation.
        /// </summary>
        /// <param name="secrets">A required reference to the secrets collection.</param>
        /// <exception cref="ArgumentNullException">If any argument is a null reference, an exception is thrown.</exception>
        /// <exception cref="InvalidOperationException">If the store could not be accessed, an exception is thrown.</exception>
        internal override void SaveSecrets(Secrets secrets, InputSecretMethod inputMethod)
        {
            Contract.Requires(secrets != null);
            lock (locker) // make this a thread-safe critical section.
            {
                EnsureSecretStoreKeyExists();
                using (RegistryKey eemKey = RegistryUtils.GetManagementToolsKey(true))
                {
                    Contract.Assert(eemKey != null);
                    using (RegistryKey privateKey = eemKey.OpenSubKey(PrivateKeyName, true))
                    {
                        // The ticket is declared outside the loop so the error log can name the
                        // entry that failed.
                        string ticket = null;

                        try
                        {
                            // Values written before a failure stay in the registry. The batch is
                            // not rolled back.
                            foreach (KeyValuePair<string, Secret> secretKvp in secrets)
                            {
                                switch (inputMethod)
                                {
                                    case InputSecretMethod.Import:
                                        // On import the delimiters are put back around the bare
                                        // GUID, which reverses the Export step in LoadSecrets.
                                        ticket = Secrets.StartTicketDelimiter + secretKvp.Key + Secrets.EndTicketDelimiter;
                                        break;
                                    case InputSecretMethod.Write:
                                        ticket = secretKvp.Key;
                                        break;
                                    default:
                                        throw new NotSupportedException("The secret input method is not supported.");
                                }

                                privateKey.SetValue(ticket, EncryptSecret(secretKvp.Value, SecretStore.AdditionalEntropy, inputMethod), RegistryValueKind.Binary);
                            }
                        }
                        catch (Exception ex)
                        {
                            log.ErrorFormat("Unable to save a secret to the registry value {0}\\{1}. Got exception:\\n{2}", privateKey.ToString(), ticket, ex);
                            throw new InvalidOperationException("Unable to save changes to the secret store.", ex);
                        }
                        privateKey.Flush();
                        privateKey.Close();
                    }
                    eemKey.Close();
                }
            }
        }

        /// <summary>
        /// Restores an exported holder. The sync settings value is always rewritten, so a holder
        /// with no sync entries clears it. Private secrets are only added or overwritten, never
        /// removed.
        /// </summary>
        internal override void SaveSecretsAndSyncSettings(SecretsHolder holder)
        {
            Contract.Requires(holder != null);
            lock (locker) // make this a thread-safe critical section.
            {
                EnsureSecretStoreKeyExists();

                using (RegistryKey eemKey = RegistryUtils.GetManagementToolsKey(true))
                {
                    var syncData = new List<byte>();

                    var syncField = holder.sync ?? new NamedValue[0];
                    foreach (var field in syncField)
                    {
                        // Convert.ToInt32 throws for a field name that is not numeric, before
                        // anything is written to the registry.
                        syncData.AddRange(BitConverter.GetBytes(Convert.ToInt32(field.n)));

                        byte[] encrypted = SecretStore.EncryptSecret(new Secret(field.v), null, InputSecretMethod.Import);
                        syncData.AddRange(BitConverter.GetBytes(encrypted.Length));
                        syncData.AddRange(encrypted);
                    }

                    // SetValue with a byte array stores the value as REG_BINARY, which is the kind
                    // LoadSecretsAndSyncSettings requires.
                    eemKey.SetValue(SyncSettingsValueName, syncData.ToArray());
                    eemKey.Flush();
                    eemKey.Close();
                }


                // set store settings
                var settings = new Secrets();
                var ss = holder.ss ?? new NamedValue[0];
                foreach (var s in ss)
                {
                    var kvp = new KeyValuePair<string, Secret>(s.n, new Secret(s.v));
                    settings.Add(kvp);
                }

                // SaveSecrets takes the same lock again on this thread, which is allowed.
                SaveSecrets(settings, InputSecretMethod.Import);
            }
        }

        /// <summary>
        /// This internal function is the implementation of the delete secret operation.
        /// </summary>
        /// <param name="ticket">A required reference to the secure ticket of the secret.</param>
        /// <exception cref="ArgumentNullException">If any argument is a null reference, an exception is thrown.</exception>
        /// <exception cref="InvalidOperationException">If the store could not be accessed, an exception is thrown.</exception>
        internal override void DeleteSecret(string ticket)
        {
            Contract.Requires(!String.IsNullOrEmpty(ticket));
            lock (locker) // make this a thread-safe critical section.
            {
                EnsureSecretStoreKeyExists();
                using (RegistryKey eemKey = RegistryUtils.GetManagementToolsKey(true))
                {
                    Contract.Assert(eemKey != null);
                    using (RegistryKey privateKey = eemKey.OpenSubKey(PrivateKeyName, true))
                    {
                        try
                        {
                            // DeleteValue without a second argument throws when the value is
                            // missing, so deleting an unknown ticket is reported as an error.
                            privateKey.DeleteValue(ticket);
                        }
                        catch (Exception ex)
                        {
                            log.ErrorFormat("Unable to delete a secret in the registry {0}\\{1}. Got exception:\\n{2}", privateKey.ToString(), ticket, ex);
                            throw new InvalidOperationException("Unable to save changes to the secret store.", ex);
                        }
                        privateKey.Flush();
                        privateKey.Close();
                    }
                    eemKey.Close();
                }
            }
        }
        #endregion
    }
}
