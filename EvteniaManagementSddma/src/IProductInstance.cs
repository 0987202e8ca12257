/*
 * COM-visible hashable description of a product instance. It carries line, version and identity
 * tag; string collections of sets, platforms, features and roles; its releases; subscribability
 * flags; and component and resubscription sequences.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Evtenia.Management.Collections;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true), Guid("5F621894-7085-43c5-A8DA-EF1C711B9CEE")]
    public interface IProductInstance : IHashableObject
    {
        string Line { get; }

        string Version { get; }

        string IdentityTag { get; }

        string EmlVersion { get; }
        
        IStringCollection Sets { get; }

        IStringCollection Platforms { get; }

        IStringCollection Features { get; }

        /// <summary>
        /// Excluded from COM; Releases below is too, because COM cannot expose a generic
        /// ICollection.
        /// </summary>
        [ComVisibleAttribute(false)]
        string LookupLabelForRelease(IProductRelease releaseArg);

        [ComVisibleAttribute(false)]
        ICollection<IProductRelease> Releases { get; }

        /// <summary>
        /// Checks one release against this instance, while LookupLabelForRelease returns that
        /// release's label.
        /// </summary>
        bool MatchesRelease(IProductRelease releaseArg);

        string DefaultHomeFolder { get; }

        IStringCollection Roles { get; }

        string LifeStage { get; }

        IEnumerable Resubscriptions { get; }

        bool IsSubscribable { get; }

        bool IsUnsubscribable { get; }

        IEnumerable Components { get; }
    }
}
