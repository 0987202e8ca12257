using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Common
{
    /// <summary>
    /// Represents a translation.
    /// </summary>
    [ComVisible(true)]
    [Guid("239767c0-bce7-4f08-960f-ac00d14f7953")]
    public interface ITranslation : IValueObject
    {
        /// <summary>
        /// Gets or sets the token. This token is comparable only to tokens
        /// within the same asset, group and culture. For instance, <i>hello</i>
        /// in <i>en-us</i>, <i>general</i> and <i>script</i> can differ between
        /// two asset instances.
        /// </summary>
        string Token
        {
            // Tokens are unique only together with group, value type and culture, which is why
            // every lookup takes all of these.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the group. Used to coherently group translations.
        /// </summary>
        string Group
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the translated value. If not available then null.<br/>
        /// <br/>
        /// Note : Empty translated value means translate with empty string.
        /// </summary>
        string Value
        {
            // A null value means no translation is available, while an empty string is a real
            // translation to empty text; these two cases must not be merged.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the type of value. Used to distinguish between different translation applications.
        /// </summary>
        string ValueType
        {
            get;
            set;
        }

        // END properties
    }

    // END interface ITranslation
}
