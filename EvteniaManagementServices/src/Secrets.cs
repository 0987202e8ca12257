using System.Security.Cryptography.X509Certificates;
using log4net;
using Evtenia.Management.Security;
using System;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Evtenia.Management.Services
{
    /// <summary>
    /// This static class defines a static collection for secrets.
    /// </summary>
    internal class Secrets : List<KeyValuePair<string, Secret>>
    {
        /// <summary>
        /// This static readonly member defines the start ticket delimiter.
        /// </summary>
        internal static readonly string StartTicketDelimiter = "BEGIN_SECURE_TICKET_";

        /// <summary>
        /// This static readonly member defines the end ticket delimiter.
        /// </summary>
        internal static readonly string EndTicketDelimiter = "_END_SECURE_TICKET";


        /// <summary>
        /// This static readonly member is the length of a guid (GUID without '{', '}' and '-').
        /// </summary>
        internal static readonly int GuidLength = Guid.Empty.ToString().Replace("{", "").Replace("}", "").Replace("-", "").Length;

        /// <summary>
        /// This static readonly member defines the exact ticket length.
        /// </summary>
        internal static readonly int ExactTicketLength = StartTicketDelimiter.Length + GuidLength + EndTicketDelimiter.Length;

        /// <summary>
        /// This static member defines the secure ticket search regular expression.
        /// </summary>
        /// <remarks>Inclusive of the start and end delimiters.</remarks>
        public static readonly Regex TicketSearchRegex = new Regex("(?<SecureTicket>" + StartTicketDelimiter + @"[0-9a-fA-F]{" + GuidLength + "}" + EndTicketDelimiter + ")", RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// This static member is the regular expression for a guid pattern.
        /// </summary>
        internal static Regex GuidRegex = new Regex(@"^[0-9a-fA-F]{" + GuidLength + "}$", RegexOptions.Compiled);


        /// <summary>
        /// This is a validity check for a secure ticket.
        /// </summary>
        /// <param name="ticket">The secure ticket to be tested.</param>
        /// <returns>True if the ticket is valid, false otherwise.</returns>
        public static bool IsValidTicket(string ticket)
        {
            // Checks are ordered from cheapest to most costly. The length check rejects a ticket
            // that has the right delimiters but extra or missing characters.
            if (String.IsNullOrEmpty(ticket)) return false;
            if (!ticket.StartsWith(StartTicketDelimiter)) return false;
            if (!ticket.EndsWith(EndTicketDelimiter)) return false;
            if (ticket.Length != ExactTicketLength) return false;
            string guid = ticket.Substring(StartTicketDelimiter.Length, GuidLength);
            // Only hex digits are accepted in the GUID part, in either case.
            return GuidRegex.IsMatch(guid);
        }

        /// <summary>
        /// This method generates a new ticket.
        /// </summary>
        /// <returns>Returns a new secure ticket.</returns>
        public static string GenerateTicket()
        {
            // The GUID is 32 hex digits with the dashes removed, so the ticket is 20 + 32 + 18 =
            // 70 characters long, which equals ExactTicketLength.
            string guid = StartTicketDelimiter + Guid.NewGuid().ToString().Replace("{", "").Replace("}", "").Replace("-", "") + EndTicketDelimiter;
            Contract.Ensures(IsValidTicket(guid));
            return guid;
        }

        /// <summary>
        /// This public method is used to determine if a secret store contains the secret.
        /// </summary>
        /// <param name="ticket">A required reference to the secure ticket.</param>
        /// <returns>True if the secret is known, false otherwise.</returns>
        public bool IsKnownTicket(string ticket)
        {
            if (!IsValidTicket(ticket)) return false;
            Secret secret;
            return TryFindSecret(ticket, out secret);
        }

        /// <summary>
        /// This public method is used to load a secret from this collection.
        /// </summary>
        /// <param name="ticket">A required reference to the secure ticket.</param>
        /// <param name="secret">A reference to receive the secret upon success.</param>
        /// <returns>True if the secret is located, false otherwise.</returns>
        public bool TryFindSecret(string ticket, out Secret secret)
        {
            Contract.Requires(!String.IsNullOrEmpty(ticket));
            secret = null;
            if (!IsValidTicket(ticket)) return false;
#pragma warning disable 168
            // Find returns a default pair with a null Value when nothing matches, which the check
            // below relies on.
            KeyValuePair<string, Secret> entry = Find(delegate(KeyValuePair<string, Secret> match) { return match.Key == ticket; });
#pragma warning restore 168
            // Comparison is exact and case-sensitive. Duplicate keys resolve to the first match.
            if (entry.Value != null) secret = entry.Value;
            return (secret != null);
        }
    }

    /// <summary>
    /// This class defines the serialization structure of a secret store.
    /// </summary>
    [XmlRoot("store", IsNullable = false, Namespace="http://www.vendor.example/xml/msys/privatestore.xsd")]
    public class SecretsHolder
    {
        /// <summary>
        /// Each array is left null when its group is empty, so XmlSerializer leaves that element
        /// out of the output.
        /// </summary>
        private NamedValue[] ssField;
        private NamedValue[] syncField;

        [XmlArrayItem("s", IsNullable = false)]
        public NamedValue[] ss
        {
            get { return ssField; }
            set { ssField = value; }
        }

        [XmlArrayItem("s", IsNullable = false)]
        public NamedValue[] sync
        {
            get { return syncField; }
            set { syncField = value; }
        }
    }
}
