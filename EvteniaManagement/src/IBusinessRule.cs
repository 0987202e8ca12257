using System;

namespace Evtenia.Management
{
    /// <summary>
    /// Public interface for the business rule
    /// </summary>
    [System.Runtime.InteropServices.Guid("54a76e00-03e1-4b99-b86b-f9c9d66071a0")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IBusinessRule : IIdentifiable
    {
        /// <summary>
        /// Business rule id
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Is rule broken
        /// </summary>
        Boolean IsBroken { get; }

        /// <summary>
        /// Name of the broken field
        /// </summary>
        string FieldName { get; }

        /// <summary>
        /// Holder object
        /// </summary>
        Object Holder { get; }
    }
}
