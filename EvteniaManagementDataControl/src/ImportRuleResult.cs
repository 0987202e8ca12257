/*
 * Pairs the rules and the custom content conditions produced by an import. It holds both
 * collections as passed in, without copying them, and exposes them read-only.
 */
namespace Evtenia.Management.DataControl
{
    internal class ImportRuleResult : IImportRuleResult
    {
        private IRuleCollection m_ruleCollection;
        private ICustomContentConditionCollection m_contentConditionCollection;

        public ImportRuleResult(IRuleCollection rc, ICustomContentConditionCollection ccc)
        {
            m_ruleCollection = rc;
            m_contentConditionCollection = ccc;
        }

        public IRuleCollection RuleCollection
        {
            get { return m_ruleCollection; }
        }

        public ICustomContentConditionCollection ContentConditionCollection
        {
            get { return m_contentConditionCollection; }
        }
    }
}
