/*
 * Holds one computer-based policy record in memory and copies it to and from a DataRow. Column
 * names come from the name map, looked up by the private field names. The base class handles the
 * id column before these fields in both directions. Equality and hashing cover the six policy
 * fields but not the id or the deleted and modified flags.
 */
using System;
using System.Data;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Data.Common.Dali
{
    /// <summary>
    /// Base class for the ComputerBasedPolicy data object.
    /// </summary>
    public class ComputerBasedPolicyDto : UnitOfWorkObject,
        IComputerBasedPolicyDto
    {
        #region IComputerBasedPolicyDto Members

        /// <summary>
        /// Fields start as 0 or empty strings, so a new dto writes non-null values and its strings
        /// are not null until a setter assigns null.
        /// </summary>
        private int m_computerId = 0;

        public int ComputerId
        {
            get
            {
                return m_computerId;
            }
            set
            {
                m_computerId = value;
            }
        }

        private int m_type = 0;

        public int Type
        {
            get
            {
                return m_type;
            }
            set
            {
                m_type = value;
            }
        }


        public string IdentityTag
        {
            get
            {
                return m_identityTag;
            }
            set
            {
                m_identityTag = value;
            }
        }

        private string m_name = "";

        public string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }

        private string m_identityTag = "";


        private string m_correlationId = "";

        public string CorrelationId
        {
            get
            {
                return m_correlationId;
            }
            set
            {
                m_correlationId = value;
            }
        }

        private string m_contentXml = "";

        public string ContentXml
        {
            get
            {
                return m_contentXml;
            }
            set
            {
                m_contentXml = value;
            }
        }

        public override Type IDtoType
        {
            get
            {
                return typeof(IComputerBasedPolicyDto);
            }
        }

        /// <summary>
        /// Writes the base id column first, then one column per field. The strings given to
        /// FindColumnName must match the keys the column map knows, so renaming a field needs the
        /// same change in those literals.
        /// </summary>
        public override void SaveToDataRow(DataRow dr,
            IMemberToColumnMap nameMap)
        {
            base.SaveToDataRow(dr, nameMap);
            dr[nameMap.FindColumnName("m_computerId")] = m_computerId;
            dr[nameMap.FindColumnName("m_type")] = m_type;
            dr[nameMap.FindColumnName("m_name")] = m_name;
            dr[nameMap.FindColumnName("m_correlationId")] = m_correlationId;
            dr[nameMap.FindColumnName("m_contentXml")] = m_contentXml;
            dr[nameMap.FindColumnName("m_identityTag")] = m_identityTag;
        }

        /// <summary>
        /// Mirrors SaveToDataRow over the same six columns. Values are converted by the Utils
        /// helpers instead of being cast, and every field is overwritten, so a reused dto keeps
        /// nothing from its previous row.
        /// </summary>
        public override void ReadFromDataRow(DataRow dr,
            IMemberToColumnMap nameMap)
        {
            base.ReadFromDataRow(dr, nameMap);
            m_computerId = Utils.ObjToInt(
                dr[nameMap.FindColumnName("m_computerId")]);
            m_type = Utils.ObjToInt(dr[nameMap.FindColumnName("m_type")]);
            m_name = Utils.ObjToString(dr[nameMap.FindColumnName("m_name")]);
            m_correlationId = Utils.ObjToString(
                dr[nameMap.FindColumnName("m_correlationId")]);
            m_contentXml = Utils.ObjToString(
                dr[nameMap.FindColumnName("m_contentXml")]);
            m_identityTag = Utils.ObjToString(
                dr[nameMap.FindColumnName("m_identityTag")]);
        }

        /// <summary>
        /// Compares field values, not identity or id. Two dtos with different ids but identical
        /// fields are equal, and the `as` cast lets a subclass instance compare equal to this
        /// class.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            ComputerBasedPolicyDto rhs = obj as ComputerBasedPolicyDto;
            if (rhs == null)
            {
                return false;
            }
            return rhs.ComputerId == ComputerId && rhs.Name == Name
                && rhs.Type == Type && rhs.CorrelationId == CorrelationId
                && rhs.IdentityTag == IdentityTag
                && rhs.ContentXml == ContentXml;
        }

        /// <summary>
        /// XOR of the same six fields that Equals compares, so equal dtos always hash equal. For
        /// example, ComputerId 5 and Type 5 cancel each other out because 5 ^ 5 = 0.
        /// </summary>
        public override int GetHashCode()
        {
            return ComputerId.GetHashCode() ^ Name.GetHashCode() ^ Type.GetHashCode() 
                ^ CorrelationId.GetHashCode() 
                ^ IdentityTag.GetHashCode()
                ^ ContentXml.GetHashCode();
        }

        #endregion
    }
}
