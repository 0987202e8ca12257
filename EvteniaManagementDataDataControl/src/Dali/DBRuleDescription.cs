using System;
using System.Diagnostics.CodeAnalysis;

using Evtenia.Management.Dali;
using Evtenia.Management.DataControl.Dali;

namespace Evtenia.Management.Data.DataControl.Dali
{
    /// <summary>
    /// The database representation of an IDBRuleDescription
    /// </summary>
    public class DBRuleDescription : UnitOfWorkObject, IDBRuleDescription
    {
        /// <summary>
        /// These fields have no initial value, so they can be null; the hash code below guards for
        /// that.
        /// </summary>
        [ SuppressMessage( "Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields" ) ]
        protected string m_name;
        [ SuppressMessage( "Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields" ) ]
        protected string m_comment;
        [ SuppressMessage( "Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields" ) ]
        protected int m_ruleType;
        [ SuppressMessage( "Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields" ) ]
        protected bool m_applyToAll;

        /// <summary>
        /// Parameterless Constructor
        /// </summary>
        public DBRuleDescription() : base()
        {
        }

        /// <summary>
        /// Internal constructor
        /// </summary>
        /// <param name="id">the id</param>
        /// <param name="name">the name</param>
        /// <param name="comment">the comment</param>
        /// <param name="ruleType">the type of this rule</param>
        /// <param name="applyToAllPolicies">whether this applies to all policies</param>
        internal DBRuleDescription(int id, string name, string comment, int ruleType, bool applyToAllPolicies)
        {
            m_id = id;
            m_name = name;
            m_comment = comment;
            m_ruleType = ruleType;
            m_applyToAll = applyToAllPolicies;
        }

        /// <summary>
        /// <see cref="IDto.DtoType"/>
        /// </summary>
        public override Type DtoType
        {
            // This returns the interface type, unlike the content condition classes, which return
            // their own class type.
            get { return typeof(IDBRuleDescription); }
        }

        /// <summary>
        /// Gets/Sets whether this rule applies to all policies
        /// </summary>
        public bool ApplyToAllPolicies
        {
            get { return m_applyToAll; }
            set { m_applyToAll = value; }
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
        /// Gets/Sets the rule type
        /// </summary>
        public int RuleType
        {
            get { return m_ruleType; }
            set { m_ruleType = value; }
        }

        #region IDBRuleDescription Members

        bool IDBRuleDescription.ApplyToAllPolicies
        {
            get { return m_applyToAll; }
        }

        string IDBRuleDescription.Comment
        {
            get { return m_comment; }
        }

        string IDBRuleDescription.Name
        {
            get { return m_name; }
        }

        int IDBRuleDescription.RuleType
        {
            get { return m_ruleType; }
        }
        #endregion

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

            DBRuleDescription dto = obj as DBRuleDescription;
            if (dto == null)
            {
                return false;
            }

            // Equality ignores the id, so rules match on name, comment, type and apply-to-all
            // alone.
            return (dto.m_name == m_name &&
                    dto.m_comment == m_comment &&
                    dto.m_ruleType == m_ruleType &&
                    dto.m_applyToAll == m_applyToAll );
        }

        /// <summary>
        /// Returns a hashcode for this object.   In this instance it is the 
        /// exclusive or'ing of all fields in this object.
        /// </summary>
        public override Int32 GetHashCode()
        {
            // Null name or comment hash as 0 so an unfilled rule can still be hashed.
            return ((m_name == null ? 0 : m_name.GetHashCode())  ^
                    (m_comment == null ? 0 : m_comment.GetHashCode()) ^
                    m_ruleType.GetHashCode() ^
                    m_applyToAll.GetHashCode());
        }

        /// <summary>
        /// Gets the type of the IDto instance corresponding to this class.
        /// </summary>
        override public Type IDtoType
        {
            get
            {
                return typeof(IDBRuleDescription);
            }
        }

        /// <summary>
        /// <see cref="UnitOfWorkObject.SaveToDataRow"></see>
        /// </summary>
        /// <param name="dr"><see cref="UnitOfWorkObject.SaveToDataRow"></see></param>
        /// <param name="nameMap"><see cref="UnitOfWorkObject.SaveToDataRow"></see></param>
        public override void SaveToDataRow(System.Data.DataRow dr, IMemberToColumnMap nameMap)
        {
            // The id is written here by this class itself, with no call to the base class.
            dr[nameMap.FindColumnName("m_id")] = m_id;
            dr[nameMap.FindColumnName("m_name")] = m_name;
            dr[nameMap.FindColumnName("m_comment")] = m_comment;
            dr[nameMap.FindColumnName("m_ruleType")] = m_ruleType;
            dr[nameMap.FindColumnName("m_applyToAll")] = m_applyToAll;
        }

        /// <summary>
        /// <see cref="UnitOfWorkObject.ReadFromDataRow"></see>
        /// </summary>
        /// <param name="dr"><see cref="UnitOfWorkObject.ReadFromDataRow"></see></param>
        /// <param name="nameMap"><see cref="UnitOfWorkObject.ReadFromDataRow"></see></param>
        public override void ReadFromDataRow(System.Data.DataRow dr, IMemberToColumnMap nameMap)
        {
            // The id is read here by this class, with no call to the base class.
            m_id = Utils.ObjToInt(dr[nameMap.FindColumnName("m_id")]);
            m_name = Utils.ObjToString(dr[nameMap.FindColumnName("m_name")]);
            m_comment = Utils.ObjToString(dr[nameMap.FindColumnName("m_comment")]);
            m_ruleType = Utils.ObjToInt(dr[nameMap.FindColumnName("m_ruleType")]);
            m_applyToAll = Utils.ObjToBool(dr[nameMap.FindColumnName("m_applyToAll")]);
        }
    }
}
