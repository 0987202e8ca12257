using System.Runtime.InteropServices;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Data control policy factory and session interface
    /// </summary>
    [Guid("4C5CDAA3-01E1-46ea-92A9-89498F1C44A8")]
    [ComVisible(true)]
    public interface IDataControlPolicyService
    {
        /// <summary>
        /// The new policy is registered with the session and written on the next save.
        /// </summary>
        IDataControlPolicy CreatePolicy();

        /// <summary>
        /// Copies policy from argument 1, giving it different name, new policy object is returned.
        /// </summary>
        /// <param name="nameOfOriginalArg">Name of policy to copy</param>
        /// <param name="nameOfCopyArg">New name of policy</param>
        /// <returns>New object - copy of original</returns>
        IDataControlPolicy CopyPolicy(string nameOfOriginalArg, string nameOfCopyArg);

        /// <summary>
        /// Get policy with given name.
        /// </summary>
        /// <param name="nameArg">Policy name</param>
        /// <returns>Policy object</returns>
        IDataControlPolicy GetPolicy(string nameArg);

        /// <summary>
        /// The policy whose audit entries use the name "Default".
        /// </summary>
        IDataControlPolicy GetDefaultPolicy();

        /// <summary>
        /// Get collection of policies present in current session.
        /// </summary>
        /// <returns>Array of policy names</returns>
        string[] GetPolicyNames();
    }
}
