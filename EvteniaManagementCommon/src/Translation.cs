using System;
using System.Diagnostics.CodeAnalysis;

namespace Evtenia.Management.Common
{
    /// <summary>
    /// Represents a translation.
    /// </summary>
    public class Translation : ValueObject, ITranslation
    {
        private string token;

        private string group;

        /// <summary>
        /// The only field without a non-empty check; an empty string means translate to an empty
        /// string.
        /// </summary>
        private string theValue;

        private string valueType;

        /// <summary>
        /// Creates an empty translation.
        /// </summary>
        public Translation()
        {
        }

        /// <summary>
        /// Creates a translation with the given arguments.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="group">The group.</param>
        /// <param name="valueType">The value type.</param>
        /// <param name="theValue">The value.</param>
        public Translation(string token, string group, string valueType, string theValue)
        {
            // Assigning through the properties runs the same checks as the setters, so token,
            // group and value type must be non-empty.
            Token = token;
            Group = group;
            ValueType = valueType;
            // The value is not checked here, so a null value is accepted despite the summary; the
            // updater passes an empty string in place of null.
            Value = theValue;
        }

        /// <summary>
        /// Gets or sets the token.
        /// </summary>
        public string Token
        {
            get
            {
                Contract.Ensures(!string.IsNullOrEmpty(token));

                return token;
            }

            set
            {
                Contract.Requires(!string.IsNullOrEmpty(value));

                token = value;
            }
        }

        /// <summary>
        /// Gets or sets the group.
        /// </summary>
        public string Group
        {
            get
            {
                Contract.Ensures(!string.IsNullOrEmpty(group));

                return group;
            }

            set
            {
                Contract.Requires(!string.IsNullOrEmpty(value));

                group = value;
            }
        }

        /// <summary>
        /// Gets or sets the value. The value may be empty, but cannot be null.
        /// </summary>
        public string Value
        {
            get
            {
                return theValue;
            }

            set
            {
                theValue = value;
            }
        }

        /// <summary>
        /// Gets or sets the value type.
        /// </summary>
        public string ValueType
        {
            get
            {
                Contract.Ensures(!string.IsNullOrEmpty(valueType));

                return valueType;
            }

            set
            {
                Contract.Requires(!string.IsNullOrEmpty(value));

                valueType = value;
            }
        }

        /// <summary>
        /// See <see cref="ValueObject.GetObjectHash"/>.
        /// </summary>
        /// <returns></returns>
        public override Management.Hash GetObjectHash()
        {
            // Fields are hashed in the order group, token, value type, value; reordering them
            // changes every stored hash.
            return Management.Hasher.Create()
                .With(group)
                .With(token)
                .With(valueType)
                .With(theValue)
                .Digest();
        }
    }
}
