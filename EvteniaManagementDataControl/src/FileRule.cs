/*
 * Represents a rule that matches files by name and by file type, adding these two condition
 * collections to the shared fields held by the Rule base. The rule can be filled from XML or from
 * another file rule through Set. From XML, the scribe parses the text into a fileRule object and
 * the assembler applies it to this instance. Set copies the base fields and then both collections.
 * CreateSurrogate builds a copy with new collection objects through the copy constructor.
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
    class FileRule : Rule, IFileRule
    {
        protected bool DirtyFileNameConditions { get { return m_fileNameConditions.Dirty; } set { m_fileNameConditions.Dirty = value; } }
        protected bool DirtyFileTypeConditions { get { return m_fileTypeConditions.Dirty; } set { m_fileTypeConditions.Dirty = value; } }

        private MarkedStringCollection m_fileNameConditions = new MarkedStringCollection();
        private FileTypeCollection m_fileTypeConditions = new FileTypeCollection();
        private FileRuleScribe m_scribe = new FileRuleScribe();

        protected void SetDomainValues(IFileRule fileRule)
        {
            // Must call Rule's Set directly: a plain Set call would reach this class's override
            // and recurse without end.
            base.Set(fileRule);

            m_fileNameConditions = new MarkedStringCollection(fileRule.FileNameConditions);
            m_fileTypeConditions = new FileTypeCollection(fileRule.FileTypeConditions);
        }

        public FileRule(DynamicDataProxy dynamicData)
            : base(dynamicData)
        {
        }

        public FileRule(FileRule fileRule)
            : base(fileRule)
        {
            // Field initializers have already created empty collections; these lines replace them
            // with copies of the source's.
            m_fileNameConditions = new MarkedStringCollection(fileRule.m_fileNameConditions);
            m_fileTypeConditions = new FileTypeCollection(fileRule.m_fileTypeConditions);
        }

        public sealed override void SetFromXml(String xml)
        {
            // Null or empty XML leaves the rule unchanged; otherwise the cast throws if the scribe
            // returns anything other than a fileRule.
            if (!String.IsNullOrEmpty(xml))
            {
                fileRule dto = (fileRule)m_scribe.FromXml(new StringReader(xml));
                Assembler.CreateFileRule(this.DynamicData, dto, this);
            }
        }

        public override String ToXml()
        {
            fileRule dto = Assembler.CreateFileRuleDto(this);
            return m_scribe.ToXml(dto);
        }

        public override RuleType Type { get { return RuleType.FileRule; } }

        public override IRule CreateSurrogate()
        {
            return new FileRule(this);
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

            // A rule of another type is refused with a logged ArgumentException, since it has no
            // file name or file type conditions to copy.
            FileRule fileRule = rule as FileRule;
            if (fileRule == null)
            {
                error = "surrogate is not a file rule";
                m_log.Error(error);
                throw new ArgumentException(error);
            }

            SetDomainValues(fileRule);
        }

        public IMarkedStringCollection FileNameConditions
        {
            get { return m_fileNameConditions; }
        }

        public IFileTypeCollection FileTypeConditions
        {
            get { return m_fileTypeConditions; }
        }

        private static readonly ILog m_log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
