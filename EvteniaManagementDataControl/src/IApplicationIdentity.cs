namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// This interface is only used to declare method that should be used to create new applications identities when defining rules.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("9E493B3C-0C10-4747-9234-3B955939796B")]
    public interface IApplicationIdentity
    {
        /// <summary>
        /// Name property
        /// </summary>
        string Name { get; }
    }
}
