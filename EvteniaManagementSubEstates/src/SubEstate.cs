/*
 * Domain sub-estate that owns private copies of its group and user lists alongside a name and an
 * identity tag. Groups are treated as equal when their identity tags match: AddGroup skips a group
 * whose tag is already present, and RemoveGroup drops every entry with that tag. Users are exposed
 * only as array copies, and the setter filters out blank names. The object hash sorts both lists
 * in place first, so two sub-estates holding the same groups and users in a different order hash
 * alike.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Linq;
using System.Reflection;
using log4net;

namespace Evtenia.Management.SubEstates
{
    public sealed class SubEstate : DomainObject, ISubEstate
    {
        /// <summary>
        /// Id value that IsDefaultSubEstate treats as the default sub-estate.
        /// </summary>
        public const int DefaultSubEstateId = 1;

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly List<IGroup> groups;
        private readonly List<string> users;
        private string name;
        private string identityTag;

        public SubEstate(string name) : this(name, new List<IGroup>(), new List<string>()) { }

        /// <summary>
        /// Public constructors always generate a new GUID identity tag; only the internal
        /// constructor accepts an existing tag.
        /// </summary>
        public SubEstate(string name, ICollection<IGroup> groups, ICollection<string> users) : this(name, Guid.NewGuid().ToString(), groups, users) { }

        internal SubEstate(string name, string identityTag, ICollection<IGroup> groups, ICollection<string> users)
        {
            Contract.Requires(!String.IsNullOrEmpty(name));
            Contract.Requires(!String.IsNullOrEmpty(identityTag));
            Contract.Requires(groups != null);
            Contract.Requires(users != null);
            this.name = name;
            this.identityTag = identityTag;

            // Copying the incoming collections means later changes to the caller's collections do
            // not reach this object.
            this.groups = new List<IGroup>(groups);
            this.users = new List<string>(users);
        }

        public string Name { get { Contract.Ensures(!String.IsNullOrEmpty(name), "Name: name is empty or null"); return name; } set { Contract.Requires(!String.IsNullOrEmpty(value), "Name: value is null or empty"); name = value; } }

        public string IdentityTag { get { Contract.Ensures(!String.IsNullOrEmpty(identityTag), "IdentityTag: identityTag is empty or null"); return identityTag; } set { Contract.Requires(!String.IsNullOrEmpty(value), "IdentityTag: value is null or empty"); identityTag = value; } }

        /// <summary>
        /// Returns the live internal list, so changes made through it bypass the identity-tag
        /// duplicate check in AddGroup.
        /// </summary>
        public ICollection<IGroup> Groups { get { Contract.Ensures(groups != null, "Groups: groups is null"); return groups; } }

        /// <summary>
        /// Projects each group to its Id into a new array; for example, groups with ids 4 and 9
        /// give [4, 9].
        /// </summary>
        public int[] GroupIds { get { Contract.Ensures(groups != null, "Groups: groups is null"); return groups.ConvertAll(match => match.Id).ToArray(); } }

        /// <summary>
        /// The setter replaces the whole list and keeps only non-empty names; for example, {"a",
        /// "", null, "b"} is stored as {"a", "b"}.
        /// </summary>
        public string[] Users { get { Contract.Ensures(null != users, "Users: users is null"); return users.ToArray(); } set { Contract.Requires(null != value, "Users: value is null"); users.Clear(); foreach (var user in value) { if (!String.IsNullOrEmpty(user)) { users.Add(user); } } } }

        public ISubEstate Clone(string name)
        {
            Contract.Ensures(!String.IsNullOrEmpty(name));
            // The clone gets a new identity tag and copies of the current groups and users, so it
            // shares no lists with the original.
            var subEstateClone = new SubEstate(name, Guid.NewGuid().ToString(), Groups, Users);
            return subEstateClone;
        }

        public bool IsDefaultSubEstate()
        {
            return DefaultSubEstateId == Id;
        }

        public IEnumerable EnumerateGroups()
        {
            foreach (var group in groups)
            {
                Contract.Ensures(group != null);
                yield return group;
            }
        }

        public void AddGroup(IGroup groupArg)
        {
            Contract.Requires(groupArg != null);
            // Duplicates are detected by identity tag rather than by reference, so a second object
            // with the same tag is ignored.
            if (!groups.Exists(match => match.IdentityTag == groupArg.IdentityTag))
            {
                groups.Add(groupArg);
            }
        }

        public void RemoveGroup(IGroup groupArg)
        {
            Contract.Requires(groupArg != null);
            // Removes every group whose identity tag matches, not only the passed instance.
            groups.RemoveAll(match => match.IdentityTag == groupArg.IdentityTag);
        }

        public void RemoveAllGroups()
        {
            groups.Clear();
        }


        public override Hash GetObjectHash()
        {
            var hasher = Hasher.Create();
            hasher.With(name);
            hasher.With(identityTag);

            // Both lists are sorted in place before hashing, ordinally for group tags and with the
            // default string comparer for users, so the hash does not depend on insertion order;
            // this permanently reorders the stored lists.
            groups.Sort((first, second) => String.Compare(first.IdentityTag, second.IdentityTag, false, CultureInfo.InvariantCulture));
            foreach (var group in groups)
            {
                hasher.With(group);
            }

            users.Sort();
            foreach (var user in users)
            {
                hasher.With(user);
            }

            var hash = hasher.Digest();

            return hash;
        }
    }
}
