/*
 * Copies a group's name, external tag and parent id between its fields and a DataRow. Each column
 * is looked up through a member-to-column map. The base class reads and writes its own columns
 * before these three, in both directions.
 */
using System;
using System.Data;
using Evtenia.Management.Dali;
using Evtenia.Management.SubEstates.Dali;

namespace Evtenia.Management.Data.SubEstates.Dali
{
    /// <summary>
    /// Group data transfer object; the domain's identity tag is its external tag.
    /// </summary>
    internal class GroupDto : UnitOfWorkObject, IGroupDto
    {
        private string m_name;
        private string m_externalTag;
        private int m_parentId;

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public string ExternalTag
        {
            get { return m_externalTag; }
            set { m_externalTag = value; }
        }

        public int ParentID
        {
            get { return m_parentId; }
            set { m_parentId = value; }
        }

        /// <summary>
        /// Reports the IGroupDto interface type, not GroupDto itself.
        /// </summary>
        public override Type IDtoType
        {
            get { return typeof(IGroupDto); }
        }

        #region Database
        public override void SaveToDataRow(DataRow dr, IMemberToColumnMap nameMap)
        {
            base.SaveToDataRow(dr, nameMap);
            // Columns are found by the field names given as strings, so these keys must match the
            // map's entries even if a field is renamed.
            dr[nameMap.FindColumnName("m_name")] = m_name;
            dr[nameMap.FindColumnName("m_externalTag")] = m_externalTag;
            dr[nameMap.FindColumnName("m_parentId")] = m_parentId;
        }

        public override void ReadFromDataRow(DataRow dr, IMemberToColumnMap nameMap)
        {
            base.ReadFromDataRow(dr, nameMap);
            // Uses the same three keys as SaveToDataRow, so a key changed in one method must
            // change in the other.
            m_name = Utils.ObjToString(dr[nameMap.FindColumnName("m_name")]);
            m_externalTag = Utils.ObjToString(dr[nameMap.FindColumnName("m_externalTag")]);
            m_parentId = Utils.ObjToInt(dr[nameMap.FindColumnName("m_parentId")]);
        }
        #endregion
    }
}
