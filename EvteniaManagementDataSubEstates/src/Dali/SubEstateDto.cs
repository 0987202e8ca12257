using System;
using System.Collections.Generic;
using System.Data;
using Evtenia.Management.Dali;
using Evtenia.Management.SubEstates.Dali;

namespace Evtenia.Management.Data.SubEstates.Dali
{
    /// <summary>
    /// Sub-estate data transfer object; its users and groups are relation lists, loaded on first
    /// read and saved with the sub-estate.
    /// </summary>
    internal class SubEstateDto : UnitOfWorkObject, ISubEstateDto
    {
        private string m_name;
        private string m_identityTag;

        private TracedList<IUserDto> m_users;
        private TracedList<IGroupDto> m_groups;

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public string IdentityTag
        {
            get { return m_identityTag; }
            set { m_identityTag = value; }
        }

        /// <summary>
        /// Loaded on first read; a sub-estate not stored yet starts with an empty list.
        /// </summary>
        public IList<IUserDto> Users
        {
            get
            {
                if (m_users == null)
                {
                    m_users = new UserDao(SqlContext).FetchObjectsReferencedByRelation(Id, IDtoType);
                }
                return m_users;
            }
        }

        /// <summary>
        /// Loaded on first read; a sub-estate not stored yet starts with an empty list.
        /// </summary>
        public IList<IGroupDto> Groups
        {
            get
            {
                if (m_groups == null)
                {
                    m_groups = new GroupDao(SqlContext).FetchObjectsReferencedByRelation(Id, IDtoType);
                }
                return m_groups;
            }
        }

        public override Type IDtoType
        {
            get { return typeof(ISubEstateDto); }
        }

        #region Database
        public override void SaveToDataRow(DataRow dr, IMemberToColumnMap nameMap)
        {
            base.SaveToDataRow(dr, nameMap);
            dr[nameMap.FindColumnName("m_name")] = m_name;
            dr[nameMap.FindColumnName("m_identityTag")] = m_identityTag;
        }

        public override void ReadFromDataRow(DataRow dr, IMemberToColumnMap nameMap)
        {
            base.ReadFromDataRow(dr, nameMap);
            m_name = Utils.ObjToString(dr[nameMap.FindColumnName("m_name")]);
            m_identityTag = Utils.ObjToString(dr[nameMap.FindColumnName("m_identityTag")]);
        }
        #endregion
    }
}
