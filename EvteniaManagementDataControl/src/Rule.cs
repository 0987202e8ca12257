/*
 * Holds the fields common to every kind of rule: name, comment, action, a GUID string, the shared
 * dynamic data, and five condition collections. Those collections cover file name exclusions,
 * excluded file types, destination devices, destination application categories and destination
 * application identities. Subclasses supply the XML round trip, the rule type and the surrogate,
 * and extend Set to copy their own collections after these. Every copy, whether through the copy
 * constructor or Set, puts new collection objects in place, so the Dirty properties then refer to
 * the new collections' flags.
 */
using System;
using System.Diagnostics.Contracts;
using Evtenia.Management.Collections;

namespace Evtenia.Management.DataControl
{
    internal abstract class Rule : IRule, IRuleDescription
    {
        private DynamicDataProxy m_dynamicData;
        private String m_name;
        private String m_comment;
        private ActionType m_action;
        private MarkedStringCollection m_fileNameExclusions;
        private FileTypeCollection m_excludedFileTypeConditions;
        private DeviceTypeDefnCollection m_destinationDeviceConditions;
        private ApplicationCategoryCollection m_destinationApplicationCategoryConditions;
        private ApplicationIdentityCollection m_destinationApplicationIdentityConditions;
        private String m_guid;

        public abstract void SetFromXml(String xml);

        public abstract RuleType Type { get; }

        public abstract IRule CreateSurrogate();

        public abstract String ToXml();

        /// <summary>
        /// Passed on to the assembler by subclasses when filling a rule from XML.
        /// </summary>
        internal virtual DynamicDataProxy DynamicData
        {
            get { return m_dynamicData; }
        }

        /// <summary>
        /// Each flag belongs to the collection currently held, so replacing a collection also
        /// replaces the flag read here.
        /// </summary>
        protected bool DirtyFileNameExclusions { get { return m_fileNameExclusions.Dirty; } set { m_fileNameExclusions.Dirty = value; } }
        protected bool DirtyDestinationDeviceConditions { get { return m_destinationDeviceConditions.Dirty; } set { m_destinationDeviceConditions.Dirty = value; } }
        protected bool DirtyDestinationApplicationCategoryConditions { get { return m_destinationApplicationCategoryConditions.Dirty; } set { m_destinationApplicationCategoryConditions.Dirty = value; } }
        protected bool DirtyDestinationApplicationIdentityConditions { get { return m_destinationApplicationIdentityConditions.Dirty; } set { m_destinationApplicationIdentityConditions.Dirty = value; } }
        protected bool DirtyExcludedFileTypeConditions { get { return m_excludedFileTypeConditions.Dirty; } set { m_excludedFileTypeConditions.Dirty = value; } }

        /// <summary>
        /// Copies the Guid along with the other values, so a copy, or a rule set from another,
        /// takes on the same identity; call NewGuid afterwards if a distinct one is needed.
        /// </summary>
        private void SetDomainValues(IRule rule)
        {
            m_name = rule.Name;
            m_comment = rule.Comment;
            m_guid = rule.Guid;
            m_action = rule.Action;
            m_fileNameExclusions = new MarkedStringCollection(rule.FileNameExclusions);
            m_destinationDeviceConditions = new DeviceTypeDefnCollection(rule.DestinationDeviceConditions);
            m_destinationApplicationCategoryConditions = new ApplicationCategoryCollection(rule.DestinationApplicationCategoryConditions);
            m_destinationApplicationIdentityConditions = new ApplicationIdentityCollection(rule.DestinationApplicationIdentityConditions);
            m_excludedFileTypeConditions = new FileTypeCollection(rule.ExcludedFileTypeConditions);
        }

        internal Rule(DynamicDataProxy dynamicData)
        {
            Contract.Requires(dynamicData != null);
            m_dynamicData = dynamicData;
            // A new rule starts with empty name and comment, the AlertOnly action, empty
            // collections and a freshly generated GUID.
            m_name = "";
            m_comment = "";
            m_action = ActionType.AlertOnly;
            m_fileNameExclusions = new MarkedStringCollection();
            m_destinationDeviceConditions = new DeviceTypeDefnCollection();
            m_destinationApplicationCategoryConditions = new ApplicationCategoryCollection();
            m_destinationApplicationIdentityConditions = new ApplicationIdentityCollection();
            m_excludedFileTypeConditions = new FileTypeCollection();
            NewGuid();
        }

        internal Rule(Rule rule)
        {
            // The dynamic data reference is shared with the source, not copied.
            m_dynamicData = rule.m_dynamicData;
            // Calls the private helper rather than the virtual Set, so a subclass override does
            // not run from this constructor. That override checks the argument's type and copies
            // the subclass's own collections, which the subclass copy constructors already do
            // themselves.
            SetDomainValues(rule);
        }

        public virtual String Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public virtual String Comment
        {
            get { return m_comment; }
            set { m_comment = value; }
        }

        public virtual ActionType Action
        {
            get { return m_action; }
            set { m_action = value; }
        }

        public virtual IMarkedStringCollection FileNameExclusions
        {
            get { return m_fileNameExclusions; }
        }

        public IFileTypeCollection ExcludedFileTypeConditions
        {
            get { return m_excludedFileTypeConditions; }
        }

        public virtual IDeviceTypeDefnCollection DestinationDeviceConditions
        {
            get { return m_destinationDeviceConditions; }
        }

        public virtual IApplicationCategoryCollection DestinationApplicationCategoryConditions
        {
            get { return m_destinationApplicationCategoryConditions; }
        }

        public virtual IApplicationIdentityCollection DestinationApplicationIdentityConditions
        {
            get { return m_destinationApplicationIdentityConditions; }
        }

        public virtual void Set(IRule rule)
        {
            // Replaces every base field, including the Guid, with the source rule's values; a null
            // rule makes this throw NullReferenceException.
            SetDomainValues(rule);
        }

        public virtual IRule Copy(String nameOfCopy)
        {
            return null;
        }

        public virtual void Delete()
        {
        }

        public virtual byte[] ToXmlAsBytes()
        {
            return new byte[1];
        }

        public virtual String[] GetPolicyNames()
        {
            return null;
        }

        public String Guid
        {
            get { return m_guid; }
            set { m_guid = value; }
        }

        public void NewGuid()
        {
            // Uses the default GUID format: 32 hex digits in hyphenated groups, 36 characters in
            // all.
            m_guid = System.Guid.NewGuid().ToString();
        }
    }
}
