/*
 * Carries a data source's name, version and data text, copying them to and from a DataRow through
 * column names found in an IMemberToColumnMap. Equality compares all three texts, while the hash
 * uses only the name. The two stay consistent because equal entries share a name.
 */
using System;
using System.Text;
using System.Data;
using Evtenia.Management.Dali;
using Evtenia.Management.Common.Dali;

namespace Evtenia.Management.Data.Common.Dali
{
    /// <summary>
    /// Data source entry data transfer object
    /// </summary>
    public class DataSourceEntryDto : UnitOfWorkObject, IDataSourceEntryDto
    {
        /// <summary>
        /// m_dataSourceName is also the key
        /// </summary>
        private string m_dataSourceName;

        public string DataSourceName
        {
            get { return m_dataSourceName; }
            set { m_dataSourceName = value; }
        }

        private string m_version;
        public string Version
        {
            get { return m_version; }
            set { m_version = value; }
        }

        private string m_data;
        public string Data
        {
            get { return m_data; }
            set { m_data = value; }
        }

        /// <summary>
        /// Reports the interface type, not the concrete class.
        /// </summary>
        public override Type IDtoType
        {
            get { return typeof(IDataSourceEntryDto); }
        }

        #region Database
        public override void SaveToDataRow(DataRow dr, IMemberToColumnMap nameMap)
        {
            base.SaveToDataRow(dr, nameMap);
            // The keys passed to FindColumnName are the field names as string literals; renaming a
            // field leaves its key unchanged.
            dr[nameMap.FindColumnName("m_dataSourceName")] = m_dataSourceName;
            dr[nameMap.FindColumnName("m_version")] = m_version;
            dr[nameMap.FindColumnName("m_data")] = m_data;
        }

        public override void ReadFromDataRow(DataRow dr, IMemberToColumnMap nameMap)
        {
            base.ReadFromDataRow(dr, nameMap);
            m_dataSourceName = Utils.ObjToString(dr[nameMap.FindColumnName("m_dataSourceName")]);
            m_version = Utils.ObjToString(dr[nameMap.FindColumnName("m_version")]);
            m_data = Utils.ObjToString(dr[nameMap.FindColumnName("m_data")]);
        }
        #endregion

        #region Comparison methods
        /// <summary>
        /// Perform a component-wise comparison of the objects
        /// </summary>
        /// <param name="obj">Another DataSourceEntryDto</param>
        /// <returns>True if the DTOs are equivalent</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Any IDataSourceEntryDto implementation can compare equal, not only this class.
            IDataSourceEntryDto DataSourceEntryDto = obj as IDataSourceEntryDto;
            if (DataSourceEntryDto == null)
            {
                return false;
            }

            // String == compares by value, and two null values count as equal.
            return ((this.DataSourceName == DataSourceEntryDto.DataSourceName) &&
                    (this.Version == DataSourceEntryDto.Version) &&
                    (this.Data == DataSourceEntryDto.Data) );

        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Appending a null string adds nothing, so a null name shows as "DataSourceName<>";
            // name "A", version "1" and data "x" give "DataSourceName<A>Version<1>Data<x>".
            stringBuilder.Append("DataSourceName<").Append(this.DataSourceName).Append(">");
            stringBuilder.Append("Version<").Append(this.Version).Append(">");
            stringBuilder.Append("Data<").Append(this.Data).Append(">");

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Maintain the semantics of the Equals method.
        /// </summary>
        /// <returns>Hash of the Data Source name</returns>
        public override int GetHashCode()
        {
            // A null name hashes to 0; entries that differ only in version or data share a hash
            // but still compare unequal.
            return (this.DataSourceName == null) ? 0 : this.DataSourceName.GetHashCode();
        }

        #endregion
    }
}
