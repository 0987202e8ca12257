using System;
using System.Collections.Generic;

using Evtenia.Management.Dali;
using Evtenia.Management.DataControl.Dali;

namespace Evtenia.Management.Data.DataControl.Dali
{
    /// <summary>
    /// The database representation of an IDBRule
    /// </summary>
    public class DBRule : DBRuleDescription, IDBRule
    {
        private string m_guid;
        private string m_configuration;

        private TracedList<IDBContentCondition> m_contentConditions;
        /// <summary>
        /// A second view of the linked content conditions, keyed by condition, with the link object
        /// for each as the value.
        /// </summary>
        private TracedDictionary<IDBContentCondition, IRuleCCLDto> m_contentConditions2;

        /// <summary>
        /// Parameterless Constructor
        /// </summary>
        public DBRule() : base()
        {
        }

        /// <summary>
        /// <see cref="IDto.DtoType"/>
        /// </summary>
        public override Type DtoType
        {
            get { return typeof(DBRule); }
        }

        /// <summary>
        /// Gets/Sets the GUID
        /// </summary>
        public string GUID
        {
            get { return m_guid; }
            set { m_guid = value; }
        }

        /// <summary>
        /// Gets/Sets the configuration
        /// </summary>
        public string Configuration
        {
            get { return m_configuration; }
            set { m_configuration = value; }
        }

        /// <summary>
        /// Gets the policy names 
        /// </summary>
        /// <returns>the names</returns>
        public IDictionary<string, int> GetPolicyNames()
        {
            Dictionary<string, int> contentConditionNames;
            RuleDao ruleDao = Dao as RuleDao;
            if (ruleDao != null)
            {
                // Without a rule DAO an empty map is returned and nothing is queried.
                contentConditionNames = ruleDao.GetPolicyNames(Id);
            }
            else
            {
                contentConditionNames = new Dictionary<string, int>();
            }

            return contentConditionNames;
        }

        /// <summary>
        /// <see cref="IDBRule.ContentConditions"/>
        /// </summary>
        public IList<IDBContentCondition> ContentConditions
        {
            // Loaded on first read only; without a rule DAO the list starts empty.
            get
            {
                // Lazy Load ContentConditions List
                if (m_contentConditions == null)
                {
                    // Obtain Dao Implementation Concrete Class
                    RuleDao dao = Dao as RuleDao;
                    if (dao != null)
                    {
                        m_contentConditions = dao.GetRuleContentConditions(Id);
                    }
                    else
                    {
                        m_contentConditions = new TracedList<IDBContentCondition>();
                    }
                }
                return m_contentConditions;
            }
        }

        /// <summary>
        /// <see cref="IDBRule.ContentConditions2"/>
        /// </summary>
        public IDictionary<IDBContentCondition, IRuleCCLDto> ContentConditions2
        {
            // Unlike the list above, this builds its own link DAO from the SQL context, so it
            // queries even when no DAO is set.
            get
            {
                // Lazy Load ContentConditions List
                if (m_contentConditions2 == null)
                {
                    RuleCclDao dao = new RuleCclDao(SqlContext);
                    TracedList<IRuleCCLDto> relationObjects = dao.FetchObjectsReferencedByRelation(Id, IDtoType);

                    List<IDBContentCondition> ccList = new List<IDBContentCondition>();
                    // Keys and values are built in the same order, so the pair at each index
                    // belongs together.
                    for (int i = 0; i < relationObjects.Count; i++)
                    {
                        ccList.Add(relationObjects[i].ContentControlList);
                    }

                    m_contentConditions2 = new TracedDictionary<IDBContentCondition, IRuleCCLDto>(ccList, relationObjects);
                    // Building the dictionary marks it modified; the flag is cleared so the load
                    // is not saved as a change.
                    m_contentConditions2.ModifiedFlag = false;
                }
                return m_contentConditions2;
            }
        }

        /// <summary>
        /// Returns whether or not the specified object is equal to this object.  In this instance,
        /// it is considered equal if all of the fields of this object are identical.
        /// </summary>
        /// <param name="obj">the object to compare with</param>
        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            DBRule dto = obj as DBRule;
            if (dto == null)
            {
                return false;
            }

            return (dto.m_configuration == m_configuration &&
                    dto.m_guid == m_guid && 
                    base.Equals(obj));
        }

        /// <summary>
        /// Returns a hashcode for this object.   In this instance it is the 
        /// exclusive or'ing of all fields in this object.
        /// </summary>
        public override Int32 GetHashCode()
        {
            // Configuration and GUID hash as 0 when null, matching the nullable fields.
            return ((m_configuration == null ? 0 : m_configuration.GetHashCode()) ^ 
                    (m_guid == null ? 0 : m_guid.GetHashCode()) ^ 
                    base.GetHashCode());
        }

        /// <summary>
        /// Gets the type of the IDto instance corresponding to this class.
        /// </summary>
        override public Type IDtoType
        {
            get
            {
                return typeof(IDBRule);
            }
        }

        /// <summary>
        /// <see cref="UnitOfWorkObject.SaveToDataRow"></see>
        /// </summary>
        /// <param name="dr"><see cref="UnitOfWorkObject.SaveToDataRow"></see></param>
        /// <param name="nameMap"><see cref="UnitOfWorkObject.SaveToDataRow"></see></param>
        public override void SaveToDataRow(System.Data.DataRow dr, IMemberToColumnMap nameMap)
        {
            base.SaveToDataRow(dr, nameMap);
            dr[nameMap.FindColumnName("m_guid")] = m_guid;
            dr[nameMap.FindColumnName("m_configuration")] = m_configuration;
        }

        /// <summary>
        /// <see cref="UnitOfWorkObject.ReadFromDataRow"></see>
        /// </summary>
        /// <param name="dr"><see cref="UnitOfWorkObject.ReadFromDataRow"></see></param>
        /// <param name="nameMap"><see cref="UnitOfWorkObject.ReadFromDataRow"></see></param>
        public override void ReadFromDataRow(System.Data.DataRow dr, IMemberToColumnMap nameMap)
        {
            base.ReadFromDataRow(dr, nameMap);
            m_guid = Utils.ObjToString(dr[nameMap.FindColumnName("m_guid")]);
            m_configuration = Utils.ObjToString(dr[nameMap.FindColumnName("m_configuration")]);
        }

    }
}
