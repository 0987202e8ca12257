using System;

namespace Evtenia.Management
{
    /// <summary>
    /// Marks a field, property, parameter or return value that is never null. It is a note for
    /// the reader and for analysis tools; nothing checks it at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter | AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = true)]
    public sealed class NotNullAttribute : Attribute
    {
    }
}
