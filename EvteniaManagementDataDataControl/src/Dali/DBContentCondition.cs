using System;
using System.Collections.Generic;

using Evtenia.Management.Dali;
using Evtenia.Management.DataControl.Dali;

namespace Evtenia.Management.Data.DataControl.Dali
{
    /// <summary>
    /// The database representation of an IDBContentCondition
    /// </summary>
    public class DBContentCondition : DBContentConditionDescription, IDBContentCondition, IDto
    {
        private string m_configuration = "";

        /// <summary>
        /// Parameterless Constructor
        /// </summary>
        public DBContentCondition() : base()
        {
        }

        /// <summary>
        /// <see cref="IDto.DtoType"/>
        /// </summary>
        public override Type DtoType
        {
            get { return typeof(DBContentCondition); }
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
            // Without a content condition DAO, as on an object not loaded through one, an empty
            // map is returned instead of querying.
            Dictionary<string, int> contentConditionNames;
            ContentConditionDao contentConditionDao = Dao as ContentConditionDao;
            if (contentConditionDao != null)
            {
                contentConditionNames = contentConditionDao.GetPolicyNames(Id);
            }
            else
            {
                contentConditionNames = new Dictionary<string, int>();
            }
            
            return contentConditionNames;
        }

        /// <summary>
        /// Gets the rule names
        /// </summary>
        /// <returns>the names</returns>
        public IDictionary<string, int> GetRuleNames()
        {
            Dictionary<string, int> contentConditionNames;
            ContentConditionDao contentConditionDao = Dao as ContentConditionDao;
            if (contentConditionDao != null)
            {
                contentConditionNames = contentConditionDao.GetRuleNames(Id);
            }
            else
            {
                contentConditionNames = new Dictionary<string, int>();
            }

            return contentConditionNames;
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

            DBContentCondition dto = obj as DBContentCondition;
            if (dto == null)
            {
                return false;
            }

            // The configuration is compared first; the base then compares name, comment and
            // read-only flag, still ignoring the id.
            return (dto.m_configuration == m_configuration &&
                    base.Equals(obj));
        }

        /// <summary>
        /// Returns a hashcode for this object.   In this instance it is the 
        /// exclusive or'ing of all fields in this object.
        /// </summary>
        public override Int32 GetHashCode()
        {
            // A null configuration, set through the property, throws here.
            return (m_configuration.GetHashCode()
                 ^ base.GetHashCode());
        }

        /// <summary>
        /// Gets the type of the IDto instance corresponding to this class.
        /// </summary>
        override public Type IDtoType
        {
            get
            {
                return typeof(IDBContentCondition);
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
            m_configuration = Utils.ObjToString(dr[nameMap.FindColumnName("m_configuration")]);
        }

    }
}
