using System;
using System.Collections;
using System.Collections.Generic;

using Evtenia.Management.Dali;
using Evtenia.Management.Data.Common.Dali;
using Evtenia.Management.DataControl.Dali;

namespace Evtenia.Management.Data.DataControl.Dali
{
    /// <summary>
    /// This class implements IDBDataControlPolicy for use when interfacing with the database.
    /// </summary>
    public class DataControlPolicyDto : PolicyDto, IDBDataControlPolicy
    {
        private TracedList<IDBRule> m_rules;

        /// <summary>
        /// Parameterless constructor
        /// </summary>
        public DataControlPolicyDto()
        {
            // Every instance is stamped as a data-control policy when built.
            Type = ((int)PolicyType.DataControl);
        }

        /// <summary>
        /// <see cref="UnitOfWorkObject.DtoType"/>
        /// </summary>
        public override Type DtoType
        {
            get { return typeof(DataControlPolicyDto); }
        }

        /// <summary>
        /// <see cref="IDBDataControlPolicy.Rules"/>
        /// </summary>
        public IList<IDBRule> Rules
        {
            // Loaded on first read only. Without a policy DAO, such as a new unsaved policy, an
            // empty list is used and the database is never asked.
            get
            {
                // Lazy Load Rules List
                if (m_rules == null)
                {
                    // Obtain Dao Implementation Concrete Class
                    DataControlPolicyDao dao = Dao as DataControlPolicyDao;
                    if (dao != null)
                    {
                        m_rules = dao.GetDataControlPolicyRules(Id);
                    }
                    else
                    {
                        m_rules = new TracedList<IDBRule>();
                    }
                }
                return m_rules;
            }
        }

        /// <summary>
        /// Gets the type of the IDto instance corresponding to this class.
        /// </summary>
        override public Type IDtoType
        {
            get
            {
                return typeof(IDBDataControlPolicy);
            }
        }
    }
}
