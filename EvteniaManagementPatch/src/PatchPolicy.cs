namespace Evtenia.Management.Patch
{
    /// <summary>
    /// A patch management policy. Its blob holds the policy's PatchConfiguration block as XML
    /// (see <see cref="PolicyObjectUpdater"/>); a new policy has an empty blob.
    /// </summary>
    public class PatchPolicy : Policy, IPatchPolicy
    {
        /// <summary>
        /// Creates a patch policy with the specified name and a new identity tag and revision id.
        /// </summary>
        public PatchPolicy(string name)
            : base(name, PolicyType.PatchManagement)
        {
        }
    }
}
