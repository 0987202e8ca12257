using System;
using System.Reflection;
using log4net;
using Evtenia.Management.DataControl.Dali;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Representation of descriptive data for a rule.
    /// </summary>
    internal class RuleDescription : IRuleDescription
    {
        private static readonly ILog m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private string m_name;
        private string m_comment;
        private RuleType m_ruleType;

        /// <summary>
        /// Constructs a rule description.
        /// </summary>
        public RuleDescription()
        {
            m_name = "";
            m_comment = "";
            m_ruleType = RuleType.ContentRule;
        }

        /// <summary>
        /// Constructs a rule description from persisted data.
        /// </summary>
        /// <param name="dbDescription">The database object from
        /// which to retrieve data.</param>
        public RuleDescription(IDBRuleDescription dbDescription)
        {
            m_name = dbDescription.Name;
            m_comment = dbDescription.Comment;
            m_ruleType = PersistentRule.ToRuleType(dbDescription.RuleType);
        }

        /// <summary>
        /// Gets the name of this rule.
        /// </summary>
        public virtual string Name
        {
            // Holds a snapshot of the database description and never updates it.
            get { return m_name; }
            set
            {
                // Throws InvalidOperationException rather than ReadOnlyException, unlike the
                // predefined content condition.
                string text = "IRuleDescription is read-only";
                m_log.Error(text);
                throw new InvalidOperationException(text);
            }
        }

        /// <summary>
        /// Gets a description of the rule, suitable for display to the administrator.
        /// </summary>
        public virtual string Comment
        {
            get { return m_comment; }
            set
            {
                string text = "IRuleDescription is read-only";
                m_log.Error(text);
                throw new InvalidOperationException(text);
            }
        }

        /// <summary>
        /// Gets the rule type.
        /// </summary>
        public virtual RuleType Type
        {
            get { return m_ruleType; }
        }
    }
}
