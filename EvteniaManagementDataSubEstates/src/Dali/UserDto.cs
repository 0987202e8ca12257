using System;
using System.Collections.ObjectModel;
using System.Data;
using Evtenia.Management.Dali;
using Evtenia.Management.SubEstates.Dali;

namespace Evtenia.Management.Data.SubEstates.Dali
{
    /// <summary>
    /// Sub-estate user data transfer object, with the sub-estates the user belongs to.
    /// </summary>
    internal class UserDto : UnitOfWorkObject, IUserDto
    {
        private string m_name;

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// Read from the store on each call; membership is written through the sub-estates' user
        /// lists.
        /// </summary>
        public ReadOnlyCollection<ISubEstateDto> SubEstates
        {
            get
            {
                return new ReadOnlyCollection<ISubEstateDto>(new SubEstateDao(SqlContext).FetchObjectsReferencedByRelation(Id, IDtoType));
            }
        }

        public override Type IDtoType
        {
            get { return typeof(IUserDto); }
        }

        #region Database
        public override void SaveToDataRow(DataRow dr, IMemberToColumnMap nameMap)
        {
            base.SaveToDataRow(dr, nameMap);
            dr[nameMap.FindColumnName("m_name")] = m_name;
        }

        public override void ReadFromDataRow(DataRow dr, IMemberToColumnMap nameMap)
        {
            base.ReadFromDataRow(dr, nameMap);
            m_name = Utils.ObjToString(dr[nameMap.FindColumnName("m_name")]);
        }
        #endregion
    }
}
