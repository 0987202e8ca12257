namespace Evtenia.Management.Patch
{
    /// <summary>
    /// A patch management policy: a policy of type <see cref="PolicyType.PatchManagement"/>.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IPatchPolicy : IPolicy
    {
    }
}
