using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Contains instructions for deploying products to computers.
    /// </summary>
    [Guid("E4A4618D-DCFC-436d-96E7-A0C422D961E5")]
    [ComVisible(true)]
    public interface IBootstrapData : IDomainObject
    {
        /// <summary>
        /// Enumerates all of the IBootstrapCommands in this BootstrapData.
        /// </summary>
        /// <returns>
        /// All of the IBootstrapCommands in this BootstrapData.
        /// </returns>
        IEnumerable Commands
        {
            get;
        }
        
        /// <summary>
        /// Enumerates only the visible IBootstrapCommands in this BootstrapData. This means that
        /// only bootstrap commands with no subscription group or one of the visible subscription
        /// groups are returned.
        /// </summary>
        /// <returns>
        /// The visible IBootstrapCommands in this BootstrapData.
        /// </returns>
        IEnumerable VisibleCommands
        {
            get;
        }
        
        /// <summary>
        /// Implementations require a non-null command not already present.
        /// </summary>
        void AddCommand(IBootstrapCommand bootstrapCommandArg);
        void RemoveCommand(IBootstrapCommand bootstrapCommandArg);
        void RemoveAllCommands();
        /// <summary>
        /// Selects commands whose source location is published by the given server.
        /// </summary>
        IEnumerable GetCommandsByServer(IServer serverArg);
        /// <summary>
        /// Selects visible commands whose subscription group equals the policy's identity tag.
        /// </summary>
        IEnumerable GetCommandsBySubscriptionPolicy(ISubscriptionPolicy subscriptionPolicyArg);
    }
}
