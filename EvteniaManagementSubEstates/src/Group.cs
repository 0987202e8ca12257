/*
 * Domain group holding a name, an identity tag and a parent id. Its contract preconditions require
 * both the name and the identity tag to be non-empty, whether set through a constructor or through
 * a setter. Its object hash is built from exactly these three fields.
 */
using System;
using System.Diagnostics.Contracts;

namespace Evtenia.Management.SubEstates
{
    public sealed class Group : DomainObject, IGroup
    {
        private string name;
        private string identityTag;
        private int parentId;

        /// <summary>
        /// A name-only group gets a newly generated GUID string as identity tag and 0 as parent id.
        /// </summary>
        public Group(string name) : this(name, Guid.NewGuid().ToString(), 0) { }

        public Group(string name, string identityTag, int parentId)
        {
            Contract.Requires(!String.IsNullOrEmpty(name));
            Contract.Requires(!String.IsNullOrEmpty(identityTag));
            this.name = name;
            this.identityTag = identityTag;
            this.parentId = parentId;
        }

        public string IdentityTag { get { Contract.Ensures(!String.IsNullOrEmpty(identityTag)); return identityTag; } set { Contract.Requires(!String.IsNullOrEmpty(value)); identityTag = value; } }

        public string Name { get { Contract.Ensures(!String.IsNullOrEmpty(name)); return name; } set { Contract.Requires(!String.IsNullOrEmpty(value)); name = value; } }

        public int ParentId { get { return parentId; } set { parentId = value; } }

        /// <summary>
        /// The hash takes name, identity tag and parent id in that order. Changing any one of them
        /// gives a different digest, while the Id is not part of it.
        /// </summary>
        public override Hash GetObjectHash()
        {
            var hash = Hasher.Create()
                .With(name)
                .With(identityTag)
                .With(parentId)
                .Digest();
            return hash;
        }
    }
}
