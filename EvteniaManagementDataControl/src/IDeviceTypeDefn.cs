namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// This interface is only used to declare method that should be used to create new device type definitions when defining rules.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("34F6F96F-6601-4f6e-AAE9-E969523C1017")]
    public interface IDeviceTypeDefn
    {
        /// <summary>
        /// Name property
        /// </summary>
        string Name { get;}
    }
}
