/*
 * A read-only content condition whose contents come from predefined data rather than from user
 * edits. It starts out either empty, to be filled later by SetFromXml or Set, or built from
 * ready-made parts. SetFromXml parses the stored configuration XML, assembles a temporary
 * condition from its first entry and copies it in through the virtual Set. A subclass override of
 * Set, such as the one in PersistentPredefinedContentCondition that updates persistence state and
 * registers with the session, therefore runs during loading. Setting Name or Comment and calling
 * Delete all throw. The localised name and the comment are looked up in DynamicData.Language each
 * time they are read.
 */
using System;
using System.IO;
using System.Reflection;
using log4net;
using Evtenia.Management.DynamicData;
using Evtenia.Management.Protocol.DynamicData;
using Evtenia.Management.Protocol.Parser;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Implementation of <see cref="IPredefinedContentCondition">predefined content condition</see>.
    /// </summary>
    internal class PredefinedContentCondition : ContentCondition, IPredefinedContentCondition
    {
        private static readonly ILog m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Opaque payload, exposed only through the internal Body property and copied by
        /// SetDomainValues.
        /// </summary>
        private object m_body;
        private LocalisedEntity m_localisedName;
        private LocalisedEntity m_localisedDescriptions;
        private IContentConditionParameterInfo m_parameterInfo;

        // Configuration is the XML which restores this object.
        private string m_configuration;
        /// <summary>
        /// Plain storage. Setting it does not reparse anything; only SetFromXml turns XML into
        /// field values.
        /// </summary>
        public virtual string Configuration
        {
            get { return m_configuration; }
            set { m_configuration = value; }
        }

        /// <summary>
        /// Each instance has its own scribe, and only SetFromXml uses it.
        /// </summary>
        private NonValidatingPredefinedContentConditionsScribe m_scribe =
            new NonValidatingPredefinedContentConditionsScribe();

        public PredefinedContentCondition(DynamicDataProxy dynamicData) :
            base(dynamicData)
        {
            // Empty localised entities let LocalisedName and Comment be read before any values are
            // copied in. m_body and m_parameterInfo stay null until then.
            m_localisedName = new LocalisedEntity();
            m_localisedDescriptions = new LocalisedEntity();
        }

        /// <summary>
        /// The base class gets its name from namedEntity and an empty comment. Comment is served
        /// from the localised descriptions instead. A null namedEntity fails at namedEntity.Name.
        /// </summary>
        public PredefinedContentCondition(
            DynamicDataProxy dynamicData,
            object body,
            NamedEntity namedEntity,
            LocalisedEntity localisedDescriptions,
            TagValueCollection tags,
            IContentConditionParameterInfo parameterInfo) :
            base(dynamicData, namedEntity.Name, "", tags)
        {
            m_body = body;
            m_localisedName = namedEntity;
            m_localisedDescriptions = localisedDescriptions;
            m_parameterInfo = parameterInfo;
        }

        private void SetDomainValues(IContentCondition contentCondition)
        {
            // Base ContentCondition values are copied first. The predefined fields follow only
            // when the source is itself a PredefinedContentCondition; otherwise they keep their
            // previous values.
            base.Set(contentCondition);
            PredefinedContentCondition predefined = contentCondition as PredefinedContentCondition;
            if (null != predefined)
            {
                m_configuration = predefined.Configuration;
                m_body = predefined.Body;
                // The source's localised entities are assigned directly, not rebuilt.
                m_localisedName = predefined.m_localisedName;
                m_localisedDescriptions = predefined.m_localisedDescriptions;
                m_parameterInfo = predefined.ParameterInfo;
            }
        }

        public override void Set(IContentCondition contentCondition)
        {
            SetDomainValues(contentCondition);
        }

        /// <summary>
        /// Initializes this instance of a <see cref="PredefinedContentCondition">content condition</see>
        /// from its XML representation.
        /// </summary>
        /// <param name="xml">The XML representation of the content condition.</param>
        public void SetFromXml(string xml)
        {
            // A null or empty string leaves the object unchanged.
            if (! string.IsNullOrEmpty(xml))
            {
                predefinedContentConditions predefConds = 
                    m_scribe.FromXml(new StringReader(xml));
                // Only the first parsed entry is used; any later entries are ignored.
                IPredefinedContentCondition predCond = Assembler.CreatePredefinedContentCondition(
                    DynamicData, predefConds.predefinedContentCondition[0]);
                Set(predCond);
            }
        }

        internal object Body
        {
            get { return m_body; }
        }

        public override string Name
        {
            get { return base.Name; }
            set
            {
                string text = "predefined content condition is read-only";
                m_log.Error(text);
                throw new ReadOnlyException(text);
            }
        }

        public override string Comment
        {
            get
            {
                // Only the parts constructor can leave the descriptions null, and then the comment
                // is an empty string.
                if (null != m_localisedDescriptions)
                {
                    return m_localisedDescriptions.GetLocalisedName(DynamicData.Language);
                }
                return "";
            }
            set
            {
                string text = "predefined content condition is read-only";
                m_log.Error(text);
                throw new ReadOnlyException(text);
            }
        }

        /// <summary>
        /// Delete always throws, so a predefined condition cannot be removed through this class.
        /// </summary>
        public override void Delete()
        {
            string text = "cannot delete predefined content condition";
            m_log.Info(text);
            throw new InvalidOperationException(text);
        }

        public virtual string LocalisedName
        {
            get { return m_localisedName.GetLocalisedName(DynamicData.Language); }
        }

        public IContentConditionParameterInfo ParameterInfo
        {
            get { return m_parameterInfo; }
        }
    }
}
