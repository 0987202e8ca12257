/*
 * COM-visible per-server policy with a default target, a self-update target and a list of further
 * targets managed by add, remove and clear calls, plus a validation sequence.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true), Guid("3D748AE8-F73D-4408-81FC-34CEB4807D48")]
    public interface IDownstreamPolicy : IServerPolicy
    {
        int Id { get; }

        string Name { get; }

        string IdentityTag { get; }

        IServer Server { get; }

        /// <summary>
        /// Settable, unlike the identity members above, which are read-only.
        /// </summary>
        ILocationSpecification DefaultTarget { get; set; }

        ILocationSpecification SelfUpdateTarget { get; set; }

        // target collection management

        IEnumerable Targets { get; }

        void AddTarget(ILocationSpecification targetArg);

        void RemoveTarget(ILocationSpecification targetArg);

        void RemoveAllTargets();

        IEnumerable Validate();
    }
}
