using System;
using System.Collections.Generic;
using System.Data;
using Evtenia.Management.Dali;
using Evtenia.Management.DataControl.Dali;

namespace Evtenia.Management.Data.DataControl.Dali
{
    /// <summary>
    /// A link relating a rule to a content control list.  Implements the <see cref="IRuleCCLDto"/> interface.
    /// </summary>
    public class RuleCclDto : UnitOfWorkObject, IRuleCCLDto
    {
        private int m_quantity = 0;
        private IDBContentCondition m_contentControlList = null;
        private IList<IDBContentCondition> m_contentControlLists = null;

        /// <summary>
        /// Default constructor.  Creates a rule/CCL link with an initial ID of 0 (zero).
        /// </summary>
        public RuleCclDto()
        {
        }

        /// <summary>
        /// Construct a rule/CCL link with the specified ID and quantity
        /// </summary>
        /// <param name="id"></param>
        /// <param name="quantity"></param>
        internal RuleCclDto(int id, int quantity)
        {
            // Used when loading existing links. The ID is set directly so the link can later
            // resolve its content condition list by relation.
            m_id = id;
            m_quantity = quantity;
        }

        internal IDBContentCondition _ContentControlList
        {
            set
            {
                // Acts only while the list is still unloaded. Once it has been loaded, later
                // assignments are ignored.
                if (m_contentControlLists == null)
                {
                    ContentConditionDao ccd = new ContentConditionDao(this.SqlContext);
                    // Existing database links take precedence. The supplied value is added to the
                    // list only when the relation returns nothing.
                    m_contentControlLists = ccd.FetchObjectsReferencedByRelation(this.Id, IDtoType);
                    if (m_contentControlLists.Count == 0)
                    {
                        m_contentControlLists.Add(value);
                    }
                    // The single cached item is always set to the supplied value, even when the
                    // fetched list was not empty.
                    m_contentControlList = value;
                }
            }
        }

        #region Properties

        /// <summary>
        /// Implements the <see cref="Dto.DtoType"/> Property.
        /// </summary>
        public override Type DtoType
        {
            get { return typeof(RuleCclDto); }
        }

        /// <summary>
        /// Implements the <see cref="IRuleCCLDto.Quantity"/> Property.
        /// </summary>
        public int Quantity
        {
            get { return m_quantity; }
            set { m_quantity = value; }
        }

        /// <summary>
        /// Implements the <see cref="IRuleCCLDto.ContentControlList"/> Property.
        /// </summary>
        public IDBContentCondition ContentControlList
        {
            get
            {
                // Lazy load on first read. If the relation returns no rows, the result stays null,
                // and later reads do not fetch again.
                if (m_contentControlLists == null)
                {
                    ContentConditionDao ccd = new ContentConditionDao(this.SqlContext);
                    m_contentControlLists = ccd.FetchObjectsReferencedByRelation(this.Id, IDtoType);
                    if (m_contentControlLists.Count > 0)
                    {
                        // Only the first related list is exposed. A rule/CCL link is read as
                        // pointing at a single content condition list.
                        m_contentControlList = m_contentControlLists[0];
                    }
                }

                return m_contentControlList;
            }
        }

        /// <summary>
        /// Implements the <see cref="DtoReadWriteOverrideMethods.DtoInterfaceType"/> Property.
        /// </summary>
        public override Type IDtoType
        {
            get { return typeof(IRuleCCLDto); }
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
            // The column name is looked up by member name. Renaming the field requires a matching
            // change in RuleCclDataDefinition.
            dr[nameMap.FindColumnName("m_quantity")] = m_quantity;
        }

        /// <summary>
        /// This method is part of the Object Serialization Pipeline.
        /// For internal use only.  See the <see cref="SqlDao"/> class for serialization to/from RDBMS.
        /// Hydrates the object's member data from the DataRow <c>dr</c>
        /// according to the MemberToColumnMap object <c>nameMap</c>.
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="nameMap"></param>
        public override void ReadFromDataRow(DataRow dr, IMemberToColumnMap nameMap)
        {
            base.ReadFromDataRow(dr, nameMap);
            // Reads the same mapped column that SaveToDataRow writes, so a row round-trips with
            // its quantity.
            m_quantity = Utils.ObjToInt(dr[nameMap.FindColumnName("m_quantity")]);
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

            RuleCclDto otherObj = obj as RuleCclDto;
            if (otherObj == null)
                return false;

            // Equality rests on the ID, the linked list and the quantity; the hash code rests on
            // the quantity alone.
            return otherObj.m_id == m_id
                && Equals(otherObj.m_contentControlList, m_contentControlList)
                && otherObj.m_quantity == m_quantity;
        }

        /// <summary>
        /// Returns hashcode of object
        /// </summary>
        /// <returns>
        /// A 32-bit signed Integer hash code.
        /// </returns>
        public override int GetHashCode()
        {
            return m_quantity.GetHashCode();
        }
        #endregion
    }
}
