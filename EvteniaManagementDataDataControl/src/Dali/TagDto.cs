using System;
using System.Data;
using Evtenia.Management.Dali;
using Evtenia.Management.DataControl.Dali;

namespace Evtenia.Management.Data.DataControl.Dali
{
    /// <summary>
    /// A simple linking object from CCL id to tag.
    /// </summary>
    public class TagDto : UnitOfWorkObject, ITagDto
    {
        /// <summary>
        /// Both IDs default to 0 until set or read from a row.
        /// </summary>
        private int m_categoryID = 0;
        private int m_tagID = 0;

        /// <summary>
        /// Default constructor
        /// </summary>
        public TagDto()
        {
        }

        #region Properties

        /// <summary>
        /// Implements the <see cref="ITagDto.CategoryID"/> Property.
        /// </summary>
        public int CategoryID
        {
            get { return m_categoryID; }
            set { m_categoryID = value;}
        }

        /// <summary>
        /// Implements the <see cref="ITagDto.TagID"/> Property.
        /// </summary>
        public int TagID
        {
            get { return m_tagID; }
            set { m_tagID = value;}
        }

        /// <summary>
        /// Implements the <see cref="DtoReadWriteOverrideMethods.DtoInterfaceType"/> Property.
        /// </summary>
        public override Type IDtoType
        {
            get { return typeof(ITagDto); }
        }
        #endregion  // Properties

        #region Methods

        #region Datapipe Read/Write Methods

        /// <summary>
        /// This method is part of the Object Serialization Pipeline.
        /// For internal use only.  See the <see cref="SqlDao"/> class for serialization to/from RDBMS.
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="nameMap"></param>
        public override void SaveToDataRow(DataRow dr, IMemberToColumnMap nameMap)
        {
            base.SaveToDataRow(dr, nameMap);
            // The column names come from TagDataDefinition by member name, so the field names must
            // match its entries.
            dr[nameMap.FindColumnName("m_categoryID")] = m_categoryID;
            dr[nameMap.FindColumnName("m_tagID")] = m_tagID;
        }

        /// <summary>
        /// This method is part of the Object Serialization Pipeline.
        /// For internal use only.  See the <see cref="SqlDao"/> class for serialization to/from RDBMS.
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="nameMap"></param>
        public override void ReadFromDataRow(DataRow dr, IMemberToColumnMap nameMap)
        {
            base.ReadFromDataRow(dr, nameMap);
            m_categoryID = Utils.ObjToInt(dr[nameMap.FindColumnName("m_categoryID")]);
            m_tagID = Utils.ObjToInt(dr[nameMap.FindColumnName("m_tagID")]);
        }
        #endregion // Datapipe Read/Write Methods

        #endregion

        #region Overrides of Value comparison and hashing logic
        /// <summary>
        /// Determines whether the specified Object is equal to the current Object.
        /// </summary>
        /// <param name="obj">Object to be compared to the current object. </param>
        /// <returns>
        /// <c>true</c>	if the specified Object is equal to the current Object; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            TagDto otherObj = obj as TagDto;
            if (otherObj == null)
                return false;

            // Equality ignores the row ID, so two tag links with the same category and tag compare
            // equal even as separate rows.
            return otherObj.CategoryID == CategoryID && otherObj.TagID == TagID;
        }

        /// <summary>
        /// Returns hashcode of object
        /// </summary>
        /// <returns>
        /// A 32-bit signed Integer hash code.
        /// </returns>
        public override int GetHashCode()
        {
            // XOR hash. For example, CategoryID 3 and TagID 5 give 3^5=6. The swapped pair gives
            // the same value, and equal IDs give 0.
            return CategoryID.GetHashCode() ^
                TagID.GetHashCode();
        }
        #endregion
    }
}
