/*
 * Represents a rule whose conditions are content conditions, each with an optional quantity, on
 * top of the shared fields held by the Rule base. The rule is filled either from XML or from
 * another content rule through Set. From XML, the scribe parses the text into a contentRule object
 * and the assembler applies it to this instance. Set copies the base fields and then the condition
 * collection. CreateSurrogate builds a copy the same way, which gets a separate condition
 * dictionary that still refers to the same condition objects.
 */
using System;
using System.IO;
using System.Reflection;
using log4net;
using Evtenia.Management.Collections;
using Evtenia.Management.Protocol.DataControl;
using Evtenia.Management.Protocol.Parser;

namespace Evtenia.Management.DataControl
{
    class ContentRule : Rule, IContentRule
    {
        protected bool DirtyContentConditions { get { return m_contentConditions.Dirty; } set { m_contentConditions.Dirty = value; } }

        private ParameterizedContentConditionCollection m_contentConditions = new ParameterizedContentConditionCollection();
        private ContentRuleScribe m_scribe = new ContentRuleScribe();

        protected void SetDomainValues(IContentRule contentRule)
        {
            // base.Set is a non-virtual call into Rule; a plain Set call here would dispatch back
            // to this class's override and recurse without end.
            base.Set(contentRule);

            // The copied collection starts with its dirty flag false, so after Set the content
            // conditions read as unchanged.
            m_contentConditions = new ParameterizedContentConditionCollection(contentRule.ContentConditions);
        }

        public ContentRule(DynamicDataProxy dynamicData)
            : base(dynamicData)
        {
        }

        public ContentRule(ContentRule contentRule)
            : base(contentRule)
        {
            m_contentConditions = new ParameterizedContentConditionCollection(contentRule.m_contentConditions);
        }

        public sealed override void SetFromXml(String xml)
        {
            // Null or empty XML leaves the rule as it is; otherwise the cast throws if the scribe
            // returns anything other than a contentRule.
            if (!String.IsNullOrEmpty(xml))
            {
                contentRule dto = (contentRule)m_scribe.FromXml(new StringReader(xml));
                Assembler.CreateContentRule(this.DynamicData, dto, this);
            }
        }

        public override String ToXml()
        {
            contentRule dto = Assembler.CreateContentRuleDto(this);
            return m_scribe.ToXml(dto);
        }

        public override RuleType Type { get { return RuleType.ContentRule; } }

        public override IRule CreateSurrogate()
        {
            return new ContentRule(this);
        }

        public override void Set(IRule rule)
        {
            String error;
            if (rule == null)
            {
                error = "null rule";
                m_log.Error(error);
                throw new ArgumentNullException("rule", error);
            }

            ContentRule contentRule = rule as ContentRule;
            if (contentRule == null)
            {
                error = "surrogate is not a content rule";
                m_log.Error(error);
                throw new ArgumentException(error);
            }

            SetDomainValues(contentRule);
        }

        public IParameterizedContentConditionCollection ContentConditions
        {
            get { return m_contentConditions; }
        }

        private static readonly ILog m_log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
