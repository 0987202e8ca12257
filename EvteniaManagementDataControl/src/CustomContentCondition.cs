/*
 * Implements an editable content condition that adds a trigger weight and an expression collection
 * to the base name, comment and tags. It converts to and from a one-entry DataControl XML
 * document. Reading parses with the scribe and passes the first contentCondition entry to
 * Assembler.CreateContentCondition with this object as the target. Writing builds a DTO from this
 * object through Assembler and serializes it with the scribe. Surrogates and copies come from the
 * copy constructor, and names that Assembler reports as internal predefined names are rejected by
 * the Name setter.
 */
using System.IO;
using System.Xml.Serialization;
using ExpressionCheckerLib;
using log4net;
using Evtenia.Management.Collections;
using Evtenia.Management.Common;
using Evtenia.Management.DataControl.Dali;
using Evtenia.Management.DynamicData;
using Evtenia.Management.Protocol.DataControl;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Utils;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// This is a core implementation of ICustomContentCondition for use in a server anywhere that
    /// DataControl Xml is produced or parsed.
    /// It is NOT intended to be used in a SessionRegistrar to produce shared content conditions.
    /// It IS used to produce ContentConditionSurrogates when other SessionRegistrar-dependent
    /// critters need to be queried for their nested value.
    /// It is intended to be subclassed (below by PersistentCustomContentCondition).
    /// </summary>
    class CustomContentCondition : ContentCondition, ICustomContentCondition
    {
        #region Members
        ExpressionCheckerLib.ISyntaxChecker m_syntaxChecker;

        /// <summary>
        /// Weight stays at 1 until it is set, copied or loaded from XML.
        /// </summary>
        int m_triggerWeight = 1;
        ExpressionCollection m_expressions = new ExpressionCollection();
        /// <summary>
        /// Each instance gets its own scribe, but the copy constructor shares the original's scribe
        /// instead.
        /// </summary>
        ContentConditionScribe m_scribe = new ContentConditionScribe();
        #endregion

        #region Constructors
        public CustomContentCondition(DynamicDataProxy dynamicData, ExpressionCheckerLib.ISyntaxChecker syntaxChecker)
            : base(dynamicData)
        {
            m_syntaxChecker = syntaxChecker;
        }

        public CustomContentCondition(DynamicDataProxy dynamicData, ExpressionCheckerLib.ISyntaxChecker syntaxChecker, string xml)
            : base(dynamicData)
        {
            m_syntaxChecker = syntaxChecker;
            // A null or empty string leaves the defaults untouched.
            SetFromXml(xml);
        }

        public CustomContentCondition(DynamicDataProxy dynamicData, ExpressionCheckerLib.ISyntaxChecker syntaxChecker, byte[] xml)
            : base(dynamicData)
        {
            m_syntaxChecker = syntaxChecker;
            SetFromXml(xml);
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="contentCondition"></param>
        public CustomContentCondition(CustomContentCondition contentCondition)
            : base(contentCondition.DynamicData)
        {
            m_syntaxChecker = contentCondition.m_syntaxChecker;
            // The copy and the original share one scribe object.
            m_scribe = contentCondition.m_scribe;
            // base.Set writes the name field directly, so the Name setter's reserved-name check is
            // not applied to the copied name.
            SetDomainValues(contentCondition);
        }
        #endregion
        /// <summary>
        /// Reads and writes the flag on whichever expression collection is current; SetDomainValues
        /// replaces that collection.
        /// </summary>
        protected bool DirtyExpressions
        {
            get { return m_expressions.Dirty; }
            set { m_expressions.Dirty = value; }
        }

        protected ISyntaxChecker SyntaxChecker
        {
            get { return m_syntaxChecker; }
        }

        void SetDomainValues(IContentCondition contentCondition)
        {
            base.Set(contentCondition);
            // Only custom sources carry expressions and a weight; for any other source those keep
            // their current values.
            ICustomContentCondition customCc = contentCondition as ICustomContentCondition;
            if (customCc != null)
            {
                m_expressions = new ExpressionCollection(customCc.Expressions);
                m_triggerWeight = customCc.TriggerWeight;
            }
        }

        #region Xml Related
        /// <summary>
        /// <see cref="ICustomContentCondition"/>
        /// </summary>
        public void SetFromXml(string xml)
        {
            if (!string.IsNullOrEmpty(xml))
            {
                contentConditions a = m_scribe.FromXml(new StringReader(xml));
                // Only entry 0 of the parsed document is used, and any further entries are
                // ignored.
                Assembler.CreateContentCondition(DynamicData, a.contentCondition[0], m_syntaxChecker, this);
            }
        }

        /// <summary>
        /// Set all values using another ContentCondition.
        /// </summary>
        /// <param name="contentCondition">The content condition</param>
        public override void Set(IContentCondition contentCondition)
        {
            // Routes through SetDomainValues so that expressions and trigger weight are copied
            // along with the base values.
            SetDomainValues(contentCondition);
        }

        /// <summary>
        /// <see cref="ICustomContentCondition"/>
        /// </summary>
        public void SetFromXml(byte[] xml)
        {
            // An empty array is skipped, but a null array throws here, unlike the string overload,
            // which accepts null.
            if (xml.Length > 0)
            {
                contentConditions a;
                using (Stream ms = new MemoryStream(xml))
                {
                    a= m_scribe.FromXml(ms);
                }
                // The stream is already closed here; the parsed document is held in memory.
                Assembler.CreateContentCondition(DynamicData, a.contentCondition[0], m_syntaxChecker, this);
            }
        }
        #endregion

        #region ICustomContentCondition Members

        /// <summary>
        /// <see cref="ICustomContentCondition"/>
        /// </summary>
        public virtual IExpressionCollection Expressions
        {
            get { return m_expressions; }
        }

        /// <summary>
        /// <see cref="ICustomContentCondition"/>
        /// </summary>
        public virtual int TriggerWeight
        {
            get { return m_triggerWeight; }
            set { m_triggerWeight = value; }
        }

        public string ToXml()
        {
            contentConditions doc = new contentConditions();
            doc.contentCondition = new contentCondition[1];
            // TagsExport.Include puts the tags into the exported DTO.
            doc.contentCondition[0] = Assembler.CreateContentConditionDto(this, TagsExport.Include);

            return m_scribe.ToXml(doc);
        }

        public byte[] ToXmlAsBytes()
        {
            contentConditions doc = new contentConditions();
            doc.contentCondition = new contentCondition[1];
            doc.contentCondition[0] = Assembler.CreateContentConditionDto(this, TagsExport.Include);

            using (MemoryStream ms = new MemoryStream())
            {
                m_scribe.ToXml(doc, ms);
                // ToArray is taken after the scribe has finished writing, so it holds the whole
                // document.
                return ms.ToArray();
            }
        }

        public virtual ICustomContentCondition CreateSurrogate()
        {
            // Always builds a plain CustomContentCondition, even when called on a subclass.
            return new CustomContentCondition(this);
        }

        public virtual ICustomContentCondition Copy(string nameOfCopy)
        {
            CustomContentCondition copy = new CustomContentCondition(this);
            // Avoid setting Name too soon for PersistentCustomContentCondition.
            if (nameOfCopy != null)
            {
                // A null name keeps the original's name, which the copy constructor already
                // copied.
                copy.Name = nameOfCopy; // Checks for good name syntax.
            }
            return copy;
        }
        #endregion

        #region ContentCondition members
        /// <summary>
        /// Gets/sets the content condition name.
        /// </summary>
        public override string Name
        {
            get { return base.Name; }
            set
            {
                // A reserved internal predefined name throws InvalidNameException before the field
                // changes.
                if (Assembler.IsInternalPredefinedContentConditionName(value))
                    throw new InvalidNameException();
                base.Name = value;
            }
        }
        #endregion
    }
}
