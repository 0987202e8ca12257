namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// This interface is only used to declare method that should be used to create new applications categories when defining rules.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("386B30E8-F336-48cb-BC28-68E0D4626D00")]
    public interface IApplicationCategory
    {
        /// <summary>
        /// Name as read from file
        /// </summary>
        string Name { get; }

        /// <summary>
        /// List of applications in this category. Can be changed by policy.
        /// </summary>
        IApplicationIdentityCollection ApplicationsIdentities { get; }
    }
}
