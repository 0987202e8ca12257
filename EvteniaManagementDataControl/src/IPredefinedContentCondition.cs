using System.Runtime.InteropServices;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Predefined content condition.
    /// </summary>
    [ComVisible(true)]
    [Guid("8DEDDE22-8A46-4d4e-B994-C3D99F0B20DF")]
    public interface IPredefinedContentCondition : IContentCondition
    {
        /// <summary>
        /// Raw database Name
        /// </summary>
        string LocalisedName
        {
            // Holds the raw database name, not the name shown to the user.
            get;
        }

        /// <summary>
        /// Details of parameters
        /// </summary>
        IContentConditionParameterInfo ParameterInfo
        {
            get;
        }
    }
}
