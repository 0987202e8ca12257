using Evtenia.Management.Utils.Security;

namespace Evtenia.Management
{
    /// <summary>
    /// Defines a method that all objects that can be hashed.
    /// (But, the hash isn't neccessarily equal for two identical object instances.)
    /// </summary>
    public interface IHashableObject
    {
        /// <summary>
        /// Get object hash
        /// </summary>
        /// <returns></returns>
        Hash GetObjectHash();
    }
}
