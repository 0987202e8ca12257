using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Indicates a server to which an unsatisfiable update manager subscription has been assigned.
    /// </summary>
    [Guid ( "8156445A-5C5F-433b-B42A-BDF60414C053" )]
    [ComVisible ( true )]
    public interface IUnsatisfiedSubscription
    {
        /// <summary>
        /// The server to which an unsatisfiable update manager subscription has been assigned.
        /// </summary>
        IServer Server { get; }

        /// <summary>
        /// The subscription policy containing the cyclical subscription policy.
        /// </summary>
        ISubscriptionPolicy SubcriptionPolicy { get; }
    }
}
