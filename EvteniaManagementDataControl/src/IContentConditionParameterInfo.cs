using System.Runtime.InteropServices;
using System;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Interface for obtaining information about parameters of particular predefined content condition.
    /// </summary>
    [ComVisible(true)]
    [Guid("38876488-E672-4709-9C42-14577B40A852")]
    public interface IContentConditionParameterInfo
    {
        #region Properties

        /// <summary>
        /// Default quantity for a given content condition.
        /// </summary>
        int DefaultQuantityValue
        {
            // The quantity used when a predefined condition is added without one.
            get;
        }

        /// <summary>
        /// Description of quantity meaning.
        /// </summary>
        string QuantityDescription
        {
            // Explains to the user what the quantity counts for this condition.
            get;
        }

        #endregion
    }
}
