using System;
using System.Diagnostics.CodeAnalysis;
using System.Data;

using Evtenia.Management.Dali;
using Evtenia.Management.DataControl.Dali;

namespace Evtenia.Management.Data.DataControl.Dali
{
    /// <summary>
    /// The database representation of an IDBContentConditionDescription
    /// </summary>
    public class DBContentConditionDescription : UnitOfWorkObject, IDBContentConditionDescription
    {
        /// <summary>
        /// Fields start empty rather than null, so the comparisons and hash code below do not meet
        /// a null from a new object.
        /// </summary>
        [ SuppressMessage( "Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields" ) ]
        protected string m_name = "";
        [ SuppressMessage( "Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields" ) ]
        protected string m_comment = "";
        [ SuppressMessage( "Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields" ) ]
        protected bool m_isReadOnly;

        /// <summary>
        /// Parameterless Constructor
        /// </summary>
        public DBContentConditionDescription() : base()
        {
        }

        /// <summary>
        /// Internal constructor
        /// </summary>
        /// <param name="id">the id</param>
        /// <param name="name">the name</param>
        /// <param name="comment">the comment</param>
        /// <param name="isReadOnly">whether this CC is read only</param>
        internal DBContentConditionDescription(int id, string name, string comment, bool isReadOnly)
        {
            m_id = id;
            m_name = name;
            m_comment = comment;
            m_isReadOnly = isReadOnly;
        }

        /// <summary>
        /// Gets/Sets the comment
        /// </summary>
        public string Comment
        {
            get { return m_comment; }
            set { m_comment = value; }
        }

        /// <summary>
        /// Gets/Sets the name
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// Gets/sets whether this is a read only cc
        /// </summary>
        public bool ReadOnly
        {
            get { return m_isReadOnly; }
            set { m_isReadOnly = value; }
        }

        /// <summary>
        /// <see cref="IDto.DtoType"/>
        /// </summary>
        public override Type DtoType
        {
            get { return typeof(DBContentConditionDescription); }
        }

        #region IDBContentConditionDescription Members

        /// <summary>
        /// Explicit interface members expose the values read-only; the public properties allow
        /// setting.
        /// </summary>
        string IDBContentConditionDescription.Name
        {
            get { return m_name; }
        }

        bool IDBContentConditionDescription.ReadOnly
        {
            get { return m_isReadOnly; }
        }

        string IDBContentConditionDescription.Comment
        {
            get { return m_comment; }
        }
        #endregion

        /// <summary>
        /// Returns whether or not the specified object is equal to this object.  In this instance,
        /// it is considered equal if all of the fields of this object are identical.
        /// </summary>
        /// <param name="obj">the object to compare with</param>
        public override bool Equals(Object obj)
        {
            // Equality ignores the id, so two rows with the same name, comment and read-only flag
            // compare equal.
            if (obj == null)
            {
                return false;
            }

            DBContentConditionDescription dto = obj as DBContentConditionDescription;
            if (dto == null)
            {
                return false;
            }

            return (dto.m_name == m_name &&
                    dto.m_comment == m_comment &&
                    dto.m_isReadOnly == m_isReadOnly);
        }

        /// <summary>
        /// Returns a hashcode for this object.   In this instance it is the 
        /// exclusive or'ing of all fields in this object.
        /// </summary>
        public override Int32 GetHashCode()
        {
            // Hashes from the same fields as Equals, so equal objects hash alike. A null name or
            // comment, set through a property, throws here.
            return (m_name.GetHashCode() ^
                    m_comment.GetHashCode() ^
                    m_isReadOnly.GetHashCode());
        }

        /// <summary>
        /// Gets the type of the IDto instance corresponding to this class.
        /// </summary>
        override public Type IDtoType
        {
            get
            {
                return typeof(IDBContentConditionDescription);
            }
        }

        /// <summary>
        /// <see cref="UnitOfWorkObject.SaveToDataRow"></see>
        /// </summary>
        /// <param name="dr"><see cref="UnitOfWorkObject.SaveToDataRow"></see></param>
        /// <param name="nameMap"><see cref="UnitOfWorkObject.SaveToDataRow"></see></param>
        public override void SaveToDataRow(DataRow dr, IMemberToColumnMap nameMap)
        {
            // The base class writes its own columns first; then the three fields are written by
            // their mapped column names.
            base.SaveToDataRow(dr, nameMap);
            dr[nameMap.FindColumnName("m_name")] = m_name;
            dr[nameMap.FindColumnName("m_comment")] = m_comment;
            dr[nameMap.FindColumnName("m_isReadOnly")] = m_isReadOnly;
        }

        /// <summary>
        /// <see cref="UnitOfWorkObject.ReadFromDataRow"></see>
        /// </summary>
        /// <param name="dr"><see cref="UnitOfWorkObject.ReadFromDataRow"></see></param>
        /// <param name="nameMap"><see cref="UnitOfWorkObject.ReadFromDataRow"></see></param>
        public override void ReadFromDataRow(DataRow dr, IMemberToColumnMap nameMap)
        {
            base.ReadFromDataRow(dr, nameMap);
            m_name = Utils.ObjToString(dr[nameMap.FindColumnName("m_name")]);
            m_comment = Utils.ObjToString(dr[nameMap.FindColumnName("m_comment")]);
            m_isReadOnly = Utils.ObjToBool(dr[nameMap.FindColumnName("m_isReadOnly")]);
        }
    }
}
