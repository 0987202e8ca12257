using System;
using System.Runtime.InteropServices;
using Evtenia.Management.Protocol.DataControl;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Rule description interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("BC96FF35-DD51-4d2e-9D11-0D59B5B6C6ED")]
    public interface IRuleDescription
    {
        #region Properties

        /// <summary>
        /// Name property.
        /// </summary>
        string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Comment property.
        /// </summary>
        string Comment
        {
            get;
            set;
        }

        /// <summary>
        /// Rule type property.
        /// </summary>
        RuleType Type
        { 
            // Read-only; it is fixed by the rule's concrete class.
            get; 
        }
        #endregion
    }
}
