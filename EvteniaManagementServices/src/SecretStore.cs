using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using log4net;
using Evtenia.Management.Security;
using Evtenia.Management.Utils;

namespace Evtenia.Management.Services
{
    /// <summary>
    /// A secret store stores ticket-secret mappings.
    /// Each tickets will be mapped to a encrypted protected data (Windows DPAPI). 
    /// Due to DPAPI is used (not symmetric encryption algorithm), only the 
    /// current signed-in user or the local machine can decypt the encrypted protected data.
    /// </summary>
    public abstract class SecretStore : ISecretStore, ISecretRenderer
    {
        private static readonly ILog log = LogManager.GetLogger( typeof(SecretStore) );

        // https://msdn.microsoft.com/en-us/library/system.security.cryptography.protecteddata.unprotect(v=vs.110).aspx
        // The function was designated to decrypt the data that had been encrypted using 
        // the function ProtectedData.Protect(Byte[], Byte[], DataProtectionScope). 
        // If the same entropy that was passed to ProtectedData.Protect(Byte[], Byte[], DataProtectionScope) 
        // is not passed back in to the unprotect method, the decrypted data will be meaningless. 
        // So the additional is a static field, not a random value.
        internal static readonly byte[] AdditionalEntropy = Encoding.UTF8.GetBytes( "<additional-entropy>" );

        /// <summary>
        /// Export returns the raw bytes as Base64 so that binary secrets survive the round trip,
        /// while Read returns the bytes decoded as UTF-8 text.
        /// </summary>
        internal static Secret DecryptSecret(byte[] data, byte[] additionalEntropy, OutputSecretMethod outputMethod)
        {
            // if a protected data is encrypted by Windows DPAPI on current machine,
            // it can be decrypted on any Windows account SID.
            var unprotectedData = ProtectedData.Unprotect(
                data, additionalEntropy, DataProtectionScope.LocalMachine );

            switch( outputMethod )
            {
                case OutputSecretMethod.Export:
                    return new Secret( Convert.ToBase64String( unprotectedData ) ) ;
                case OutputSecretMethod.Read:
                    return new Secret( Encoding.UTF8.GetString( unprotectedData ) );
                default:
                    throw new NotSupportedException( "The output secret method is not supported." );
            }
        }

        /// <summary>
        /// This mirrors DecryptSecret: Import expects the Base64 form that Export produces, and
        /// Write expects plain text.
        /// </summary>
        internal static byte[] EncryptSecret(Secret secret, byte[] additionalEntropy, InputSecretMethod inputMethod)
        {
            var deprotectedData = default( byte[] );
            switch (inputMethod)
            {
                case InputSecretMethod.Import:
                    // throws if input is not base64 encoded string
                    deprotectedData = Convert.FromBase64String(secret.String);

                    break;
                case InputSecretMethod.Write:
                    deprotectedData = Encoding.UTF8.GetBytes( secret.String );
                    break;
                default:
                    throw new NotSupportedException( "The input secret method is not supported." );
            }

            // The same entropy and scope must be passed later to Unprotect, or decryption fails.
            return ProtectedData.Protect( 
                deprotectedData, additionalEntropy, DataProtectionScope.LocalMachine );
        }

        private string AddOrUpdateSecret(string ticket, string secret, bool encode)
        {
            // first, check if supplied data is Base64 encoded
            string decoded = null;
            // Callers always send Base64; an empty string counts as valid and is stored as an
            // empty secret.
            if (!TryDecodeFromBase64(secret, out decoded))
            {
                throw new ArgumentException("The input data must be Base64 encoded.");
            }

            // then, obfuscate the decoded data if necessary, otherwise take original decoded data
            if ( encode )
            {
                try
                {
                    decoded = Obfuscator.Obfuscate(decoded);
                }
                catch ( ObfuscationErrorException )
                {
                    log.ErrorFormat("Obfuscation failed.");
                    throw new InvalidOperationException("Unable to further encode the secret before adding to the store.");
                }
            }
            Contract.Assert(decoded != null);

            // let's generate ticket if input ticket is null
            string generatedTicket = ticket;
            // A null ticket means add; a non-null ticket is overwritten in place by SaveSecret.
            if (ticket == null)
            {
                generatedTicket = Secrets.GenerateTicket();
            }

            // now we update or add the secret by ticket
            SaveSecret(generatedTicket, new Secret(decoded));
            Contract.Ensures( Secrets.IsValidTicket( generatedTicket ) );
            return generatedTicket;
        }

        private static bool TryDecodeFromBase64(string input, out string decoded)
        {
            // A null secret is a contract violation; TryDecodeFromBase64 does not handle it.
            Contract.Assert( input != null );

            // if input is empty string, simply return it
            if (input.Length == 0)
            {
                decoded = input;
                return true;
            }

            // most possible case is input is not Base64 decoded
            decoded = null;
            try
            {
                // The bytes are read as UTF-8; any failure, including bad Base64, is reported as
                // false and not rethrown.
                decoded = Encoding.UTF8.GetString(Convert.FromBase64String(input));
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Transform a secret reference to the real data. IF secret cannot be found, the 
        /// reference will be returned.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private string Transform( string text, bool isXml )
        {
            // input must not be a NULL reference
            Contract.Requires( text != null );

            // while empty string is a guarantee hit, just return it
            if ( text.Length == 0 ) 
                return string.Empty;

            // Every call reloads all secrets under the store lock, so the replacements reflect the
            // latest saved state.
            var output = default( string );
            var secrets = new Secrets();
            lock ( locker )
            {
                LoadSecrets( secrets, OutputSecretMethod.Read );
                output = text;

                // Each match is replaced by its secret; an unknown ticket leaves the matched text
                // unchanged.
                MatchEvaluator evaluator = match =>
                {
                    // REMARK: ignore pattern match group 'Value'

                    Contract.Assert( match != null );
                    var original = match.Value;
                    // The loop looks up the group by name through its index, because the
                    // SecureTicket group can have any number in the pattern.
                    for ( var i = 0; i < match.Groups.Count; i++ )
                    {
                        var group = match.Groups[i];
                        if ( !group.Success )
                            continue;

                        // Find capturing group "SecureTicket" in pattern.
                        // No consideration of original group name of "SecureTicket" in pattern - 
                        // it is the `real` group to hold ticket value.
                        var name = Secrets.TicketSearchRegex.GroupNameFromNumber(i);
                        if ( name == "SecureTicket" )
                        {
                            var ticket = group.Value;
                            var secret = default( Secret );
                            if ( secrets.TryFindSecret( ticket, out secret ) )
                            {
                                Contract.Assert( secret != null );
                                // REMARK: Escape secret
                                // Be careful, only escape secret when transform XML, not always.
                                original = isXml ? SecurityElement.Escape( secret.String ) : secret.String;
                            }

                            // no point in iterating other groups
                            break;
                        }
                    }

                    Contract.Ensures( original != null );
                    return original;
                };

                // The replacement runs on the original text, and the earlier assignment of output
                // is overwritten here.
                output = Secrets.TicketSearchRegex.Replace( text, evaluator );
            }

            Contract.Ensures( !string.IsNullOrEmpty( output ) );
            return output;
        }

        private string Render(SecretsHolder node)
        {
            var serializer = new XmlSerializer( typeof( SecretsHolder ) );

            var settings = new XmlWriterSettings
            {
                ConformanceLevel = ConformanceLevel.Document,
                Indent = true,
                IndentChars = @"    ",
                OmitXmlDeclaration = false,
                Encoding = Encoding.UTF8
            };

            using ( var memoryStream = new MemoryStream() )
            {
                var streamWriter = new StreamWriter( memoryStream, Encoding.UTF8 );
                var writer = XmlWriter.Create( streamWriter, settings );
                serializer.Serialize( writer, node );
                writer.Flush();

                memoryStream.Seek( 0, SeekOrigin.Begin );
                var buffer = new byte[memoryStream.Length];
                memoryStream.Read( buffer, 0, buffer.Length );

                // REMARK: if we strip out BOM by encoding.GetString(byte[]), 
                // then read data by streamReader, it will cause exception that root 
                // level data is invalid. 
                return Encoding.UTF8.GetString( buffer );
            }
        }

        private SecretsHolder Parse(string input)
        {
            var serializer = new XmlSerializer( typeof( SecretsHolder ) );

            var settings = new XmlReaderSettings
            {
                ConformanceLevel = ConformanceLevel.Document
            };

            var xml = input;
            // A preamble is added only if it is missing, so text from Render is not given two byte
            // order marks.
            var preamble = Encoding.UTF8.GetString( Encoding.UTF8.GetPreamble() );
            if ( !xml.StartsWith( preamble ) )
                xml = preamble + xml;
            var buffer = Encoding.UTF8.GetBytes( xml );

            var obj = default( SecretsHolder );

            using ( var memoryStream = new MemoryStream( buffer ) )
            {
                // REMARK: the encoding is given explicitly,
                // even though the UTF-8 charset is in the content.
                var reader = new StreamReader( memoryStream, Encoding.UTF8, true );
                var xmlReader = XmlReader.Create( reader, settings );
                obj = (SecretsHolder)serializer.Deserialize( xmlReader );
            }

            return obj;
        }

        /// <summary>
        /// All backups live under the common application data folder; ResolveBackupPath refuses
        /// paths outside it.
        /// </summary>
        private static readonly string backupFolder = Path.Combine(
            Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ),
            Path.Combine( "Evtenia", "ManagementServer", "Backup" ) );

        /// <summary>
        /// One lock is shared by every instance and subclass, so transforms and edits never
        /// interleave across stores.
        /// </summary>
        private static readonly object locker = new object();

        private static string ResolveBackupPath( string fileName )
        {
            var root = Path.GetFullPath( backupFolder );
            // The trailing separator stops a sibling folder that shares the name as a prefix, such
            // as "Backup2", from passing the prefix check.
            if ( !root.EndsWith( Path.DirectorySeparatorChar.ToString() ) )
                root += Path.DirectorySeparatorChar;

            // GetFullPath collapses ".." segments, and an absolute fileName replaces the root, so
            // the prefix check below catches both.
            var fullPath = Path.GetFullPath( Path.Combine( root, fileName ) );
            // The comparison ignores case to match Windows path rules.
            if ( !fullPath.StartsWith( root, StringComparison.OrdinalIgnoreCase ) )
                throw new ArgumentException( "The backup file must be located in the backup folder.", "fileName" );

            return fullPath;
        }

        #region Implementation of ISecretStore

        /// <summary>
        /// Add a new secret. If succeded, a new ticket is generated.
        /// </summary>
        /// <param name="secret"> A Base64 encoded secret. </param>
        /// <param name="encode"> A boolean value that indicating if secret needs to be encoded further. </param>
        /// <returns> The new ticket corresponding with sceret. </returns>
        public string AddSecret(string secret, bool encode)
        {
            // secret cannot be null
            Contract.Requires( secret != null );

            var ticket = default( string );
            // Ticket creation and the save happen under the same lock, so concurrent adds cannot
            // interleave between them.
            lock ( locker )
                ticket = AddOrUpdateSecret( null, secret, encode );

            Contract.Ensures( Secrets.IsValidTicket( ticket ) );
            return ticket;
        }

        /// <summary>
        /// Update an existing secret.
        /// </summary>
        /// <param name="ticket"> Specify which secret will be updated. </param>
        /// <param name="secret"> A Base64 encode secret. </param>
        /// <param name="encode"> A boolean value that indicating if secret needs to be encoded further. </param>
        public void UpdateSecret(string ticket, string secret, bool encode)
        {
            // ticket cannot be null or empty string
            Contract.Requires( !string.IsNullOrEmpty( ticket ) );

            lock ( locker )
            {
                // An invalid ticket is only logged and ignored; callers get no error and nothing
                // is saved.
                if ( !Secrets.IsValidTicket( ticket ) )
                {
                    log.WarnFormat( "Attempt to update a secret using an invalid ticket {0}.", ticket );
                    return;
                }

                // An unknown but valid ticket is added instead of rejected, because SaveSecret
                // adds or updates.
                AddOrUpdateSecret( ticket, secret, encode );
            }
        }

        /// <summary>
        /// Delete an existing secret according to ticket.
        /// </summary>
        /// <param name="ticket"> Specify which secret will be deleted. </param>
        public void RemoveSecret(string ticket)
        {
            // ticket cannot be null or empty string
            Contract.Requires( !string.IsNullOrEmpty( ticket ) );

            lock ( locker )
            {
                if ( !Secrets.IsValidTicket( ticket ) )
                {
                    log.WarnFormat( "Attempt to remove a secret using an invalid ticket {0}.", ticket );
                    return;
                }

                // Removing a ticket that does not exist is a logged no-op, never an exception.
                if ( !IsKnownSecret( ticket ) )
                {
                    log.WarnFormat( "Attempt to remove a secret that does not exist, using the ticket {0}.", ticket );
                    return;
                }

                try
                {
                    DeleteSecret( ticket );
                }
                catch ( InvalidOperationException e )
                {
                    log.WarnFormat( "Failed to remove the secret for the ticket {0}. Caught exception:\n{1}", ticket, e );
                }
            }
        }

        /// <summary>
        /// Retrieve an existing secret. The ticket must be valid and the 
        /// corresponding secret must exist. 
        /// </summary>
        /// <param name="ticket"> Specify which secret will be retrieved. </param>
        /// <returns> The Base64 encoded secret. </returns>
        public string RetrieveSecret(string ticket)
        {
            // ticket cannot be null or empty string
            Contract.Requires( !string.IsNullOrEmpty( ticket ) );

            lock ( locker )
            {
                if ( !Secrets.IsValidTicket( ticket ) )
                {
                    log.WarnFormat( "Attempt to retrieve a secret using an invalid ticket {0}.", ticket );
                    // An empty string means invalid, unknown or unreadable alike; callers cannot
                    // tell these apart from a stored empty secret.
                    return string.Empty;
                }

                if ( !IsKnownSecret( ticket ) )
                {
                    log.WarnFormat( "Attempt to retrieve a secret that does not exist, using the ticket {0}.", ticket );
                    return string.Empty;
                }

                try
                {
                    var secret = LoadSecret( ticket );
                    return secret.String;
                }
                catch ( InvalidOperationException e )
                {
                    log.WarnFormat( "Failed to retrieve the secret using the ticket {0}. Caught exception:\n{1}", ticket, e );
                }

                return string.Empty;
            }
        }

        public void Export( string fileName )
        {
            // Export runs without the store lock, so a concurrent edit may or may not appear in
            // the backup.
            var holder = LoadSecretsAndSyncSettings();
            var backup = ResolveBackupPath( fileName );
            // An existing backup is overwritten completely; FileMode.Truncate avoids leftover
            // bytes from a longer old file.
            using ( var fs = new FileStream( backup, File.Exists( backup ) ? FileMode.Truncate : FileMode.Create ) )
            {
                // Render's byte order mark character is encoded again here, so the file begins
                // with the UTF-8 byte order mark.
                var buffer = Encoding.UTF8.GetBytes( Render( holder ) );
                fs.Write( buffer, 0, buffer.Length );
                fs.Flush();
                fs.Close();
            }
        }

        public void Import( string fileName )
        {
            // 读取配置数据
            var holder             = default( SecretsHolder );
            var backup             = ResolveBackupPath( fileName );

            using ( var fs = new FileStream( backup, FileMode.Open ) )
            {
                var buffer = new byte[fs.Length];
                // A single Read call is assumed to fill the whole buffer.
                fs.Read( buffer, 0, buffer.Length );
                var xml = Encoding.UTF8.GetString( buffer );

                holder = Parse(xml);
                fs.Close();
            }

            // Import always writes to a new RegistrySecretStore, whatever the concrete type of
            // this instance.
            var store = new RegistrySecretStore();
            store.SaveSecretsAndSyncSettings( holder );
        }

        #endregion

        #region Implementation of ISecretRenderer

        public string TransformXml( string xmlArg )
        {
            Contract.Requires( xmlArg != null );
            return Transform( xmlArg, true );
        }

        public string Transform( string textArg )
        {
            Contract.Requires( textArg != null );
            return Transform( textArg, false );
        }

        #endregion

        #region Abstract members

        /// <summary>
        /// Check is a secret exists for given ticket.
        /// </summary>
        /// <param name="ticket"> Specify the ticket in question. </param>
        /// <returns> True if a secret exists for given ticket; otherwise false. </returns>
        internal abstract bool IsKnownSecret(string ticket);

        /// <summary>
        /// Load secret for given ticket.
        /// </summary>
        /// <param name="ticket"> Specify the ticket for which to load secret. </param>
        /// <returns> The secret for ticket. The secret holder is empty if the ticket is not match. </returns>
        internal abstract Secret LoadSecret(string ticket);

        /// <summary>
        /// Load all secrets.
        /// </summary>
        /// <param name="secrets"> object to hold all secrets. </param>
        /// <param name="outputMethod"> The outout secret method. </param>
        internal abstract void LoadSecrets(Secrets secrets, OutputSecretMethod outputMethod);

        /// <summary>
        /// Load all secrets and common settings data.
        /// </summary>
        /// <returns> The container that holds all secrets and common settings data. </returns>
        internal abstract SecretsHolder LoadSecretsAndSyncSettings();

        /// <summary>
        /// Save a secret.
        /// </summary>
        /// <param name="ticket"> Specify a ticket holding the secret. </param>
        /// <param name="secret"> The secret sent to store. </param>
        internal abstract void SaveSecret(string ticket, Secret secret);

        /// <summary>
        /// Save secrets.
        /// </summary>
        /// <param name="secrets"> The secrets sent to store. </param>
        /// <param name="inputMethod"> The input secret method. </param>
        internal abstract void SaveSecrets(Secrets secrets, InputSecretMethod inputMethod);

        /// <summary>
        /// Save all secrets and common settings data.
        /// </summary>
        /// <param name="holder"> A container that holds all secrets and common settings data. </param>
        internal abstract void SaveSecretsAndSyncSettings(SecretsHolder holder);

        /// <summary>
        /// Delete a secret.
        /// </summary>
        /// <param name="ticket"> Specify which secret to be deleted. </param>
        internal abstract void DeleteSecret(string ticket);

        #endregion
    }


    /// <summary>
    /// Keeps secrets in a process-wide static dictionary as strings, without DPAPI; data is lost
    /// when the process ends.
    /// </summary>
    internal sealed class MemorySecretStore : SecretStore
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(MemorySecretStore));

        private readonly static Dictionary<string, Secret>
                     SecretData = new Dictionary<string, Secret>();

        /// <summary>
        /// This is separate from the base class lock, and both are taken in the same order (base
        /// first) on the paths shown, which avoids deadlock.
        /// </summary>
        private static object locker = new Object();

        #region Implementation of abstract members

        /// <summary>
        /// Check is a secret exists for given ticket.
        /// </summary>
        /// <param name="ticket">Specify the ticket to be check.</param>
        /// <returns>True if a secret exists for given ticket; otherwise false.</returns>
        internal override bool IsKnownSecret(string ticket)
        {
            lock (locker)
                return SecretData.ContainsKey(ticket);
        }

        /// <summary>
        /// Load secret for given ticket.
        /// </summary>
        /// <param name="ticket"> Specify which secret to be loaded. </param>
        /// <returns> The secret for ticket. The secret holder is empty if the ticket is not match. </returns>
        internal override Secret LoadSecret(string ticket)
        {
            // ticket cannot be null or empty string
            Contract.Requires(!string.IsNullOrEmpty(ticket));

            lock (locker)
            {
                // A missing ticket yields an empty secret rather than an exception, matching the
                // abstract contract.
                if (!SecretData.ContainsKey(ticket))
                    return new Secret(string.Empty);

                // Copies are returned so that callers cannot change stored entries.
                return new Secret(SecretData[ticket].String);
            }
        }

        /// <summary>
        /// Load all secrets.
        /// </summary>
        /// <param name="secrets"> object to hold all secrets. </param>
        /// <param name="outputMethod"> The outout secret method. </param>
        internal override void LoadSecrets(Secrets secrets, OutputSecretMethod outputMethod)
        {
            // secrets cannot be null
            Contract.Requires(secrets != null);

            lock (locker)
            {
                // The passed collection is cleared first, so after the call it holds exactly this
                // store's content.
                secrets.Clear();
                foreach ( var kv in SecretData )
                {
                    secrets.Add( new KeyValuePair<string, Secret>( kv.Key,
                        new Secret(kv.Value.String) ) );
                }
            }
        }

        /// <summary>
        /// Load all secrets and common settings data.
        /// </summary>
        /// <returns> The container that holds all secrets and common settings data. </returns>
        internal override SecretsHolder LoadSecretsAndSyncSettings()
        {
            var secretList = new List<NamedValue>();
            lock ( locker )
            {
                foreach ( var kv in SecretData )
                {
                    var item = new NamedValue
                    {
                        n = kv.Key,
                        v = kv.Value.String
                    };
                    secretList.Add( item );
                }
            }

            var container = new SecretsHolder();

            // resize to avoid empty nodes are generated
            if ( secretList.Count > 0 )
                container.ss = secretList.ToArray();

            return container;
        }

        /// <summary>
        /// Save a secret.
        /// </summary>
        /// <param name="ticket"> Specify which secret to be save. </param>
        /// <param name="secret"> The secret to be saved. </param>
        internal override void SaveSecret(string ticket, Secret secret)
        {
            // ticket cannot be null or empty
            Contract.Requires(!string.IsNullOrEmpty(ticket));

            // secret cannot be null
            Contract.Requires(secret != null);

            lock (locker)
            {
                if (SecretData.ContainsKey(ticket))
                    SecretData[ticket] = new Secret(secret.String);
                else
                    SecretData.Add(ticket, new Secret(secret.String));
            }
        }

        /// <summary>
        /// Save secrets.
        /// </summary>
        /// <param name="secrets"> The secrets sent to store. </param>
        /// <param name="inputMethod"> The input secret method. </param>
        internal override void SaveSecrets(Secrets secrets, InputSecretMethod inputMethod)
        {
            // secrets cannot be null
            Contract.Requires(secrets != null);

            lock (locker)
            {
                // This replaces the whole store; a duplicate key in the input throws part way,
                // leaving the store partly filled.
                SecretData.Clear();
                foreach ( var kv in secrets )
                {
                    SecretData.Add( kv.Key, new Secret( kv.Value.String ) );   
                }
            }
        }

        /// <summary>
        /// Save secrets and common settings data.
        /// </summary>
        /// <returns> No return value. </returns>
        internal override void SaveSecretsAndSyncSettings(SecretsHolder holder)
        {
            // Importing into the memory store is not supported; the base Import bypasses this
            // anyway.
            throw new NotSupportedException("The method is not supported.");
        }

        /// <summary>
        /// Delete a secret.
        /// </summary>
        /// <param name="ticket"> Specify which secret to be deleted. </param>
        /// <returns> No return value. </returns>
        internal override void DeleteSecret(string ticket)
        {
            // ticket cannot be null or empty
            Contract.Requires(!string.IsNullOrEmpty(ticket));

            lock (locker)
            {
                // Removing a missing ticket is a no-op, since Dictionary.Remove returns false.
                SecretData.Remove(ticket);
            }
        }

        #endregion
    }
}
