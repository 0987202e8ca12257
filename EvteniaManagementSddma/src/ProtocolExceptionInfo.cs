using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Evtenia.Management.Sddma
{
    using Evtenia.Management.Collections;
    using Evtenia.Management.Common;
    using Parser = Evtenia.Management.Protocol.Parser;

    /// <summary>
    /// Encapsulates an error message based on an error token and
    /// its corresponding inserts.
    /// </summary>
    [CLSCompliant(false)]
    public class ProtocolExceptionInfo : ValueObject, ITranslatable
    {
        #region Private Data

        /// <summary>
        /// The error token uniquely identifying the error.
        /// </summary>
        private readonly string token;

        /// <summary>
        /// The arguments needed to expand the token to its corresponding message.
        /// </summary>
        private readonly IStringDictionary inserts;

        #endregion Private Data

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public ProtocolExceptionInfo(string token)
        {
            this.token = token;
            inserts = new StringDictionary();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        [SuppressMessage( "Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods" )]
        public ProtocolExceptionInfo( Parser.Exception ex) : this(ex.code)
        {
            // A parser exception with no parameters leaves the inserts empty rather than failing.
            foreach (Parser.Param param in ex.param ?? new Parser.Param[0])
            {
                // Parameter ids become invariant-culture strings so the insert keys do not vary
                // with the current culture; a repeated id keeps only the last value set.
                inserts.SetAt(param.id.ToString(CultureInfo.InvariantCulture), param.val);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Get the token identifying the error.
        /// </summary>
        public string Token
        {
            get
            {
                // The token is passed through unchecked, so this guarantee holds only when the
                // constructor received a non-empty token or error code.
                Contract.Ensures( !string.IsNullOrEmpty( token ) );

                return token;
            }
        }

        /// <summary>
        /// Get the group this error message appears in.  This is used
        /// in conjunction with the link inserts to compose links to
        /// other messages.
        /// </summary>
        public string Group
        {
            get
            {
                // Every instance reports the same fixed group, whatever its token.
                return "SDDM_EXCEPTIONS";
            }
        }

        /// <summary>
        /// Get an association between topic ids and messages to use as
        /// arguments to the message.
        /// The message may contain #n tags where <i>n</i> is some integer.
        /// The corresponding value in this collection, if any,
        /// should be used to replace those tags.
        /// </summary>
        public IStringDictionary Inserts
        {
            get
            {
                Contract.Ensures(inserts != null);

                return inserts;
            }
        }

        #endregion Public Methods

        #region ValueObject Overrides

        /// <inheritdoc/>
        public override Hash GetObjectHash()
        {
            // Token and inserts both take part in the hash, so two infos with the same token but
            // different inserts are not equal.
            return Hasher.Create()
                .With(token)
                .With(inserts)
                .Digest();
        }

        #endregion
    }
}
