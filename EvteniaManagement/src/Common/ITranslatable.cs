using System.Runtime.InteropServices;

namespace Evtenia.Management.Common
{
    /// <summary>
    /// Defines the concept that value objects may have translatable
    /// components within them, namely a translatable human readable message.
    /// 
    /// Implementers can elect to provide a language specific translation.
    /// </summary>
    [Guid("4D8B37C9-8547-4843-A5F7-2142DF380BD3")]
    [ComVisible(true)]
    public interface ITranslatable : IValueObject
    {
        /// <summary>
        /// Gets the token.
        /// </summary>
        /// <value>The token.</value>
        string Token { get; }

        /// <summary>
        /// Gets the group.
        /// </summary>
        /// <value>The group.</value>
        string Group { get; }

        /// <summary>
        /// Gets the inserts.
        /// </summary>
        /// <value>The inserts.</value>
        Evtenia.Management.Collections.IStringDictionary Inserts { get; }

        /// <summary>
        /// Toes the string.
        /// </summary>
        /// <returns></returns>
        string ToString();
    }
}
