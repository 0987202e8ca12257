/*
 * Holds one error record: when it was raised, the computer it came from, source and entity text,
 * five insert strings, a message code, a number, an outstanding flag and a user name.
 * SaveToDataRow and ReadFromDataRow copy each field this class declares to or from a DataRow. They
 * first let the base class handle its own part, and find each column by passing the field's name
 * to an IMemberToColumnMap. Equals and GetHashCode cover all thirteen fields, so two DTOs match
 * only when every value agrees.
 */
using System;
using System.Data;
using Evtenia.Management.Dali;
using Evtenia.Management.Common.Dali;
 
namespace Evtenia.Management.Data.Common.Dali
{
    /// <summary>
    /// Error data transfer object
    /// </summary>
    public class ErrorDto : UnitOfWorkObject, IErrorDto
    {
        /// <summary>
        /// Starts at DefaultValues.DbDateTime until set or read from a row.
        /// </summary>
        private DateTime m_alertTime = Evtenia.Management.Utils.DefaultValues.DbDateTime;
        public DateTime AlertTime
        {
            get { return m_alertTime; }
            set { m_alertTime = value; }
        }

        private int m_computerId = 0;
        public int ComputerId
        {
            get { return m_computerId; }
            set { m_computerId = value; }
        }

        /// <summary>
        /// Text fields start as empty strings, so a newly built DTO has no null text until it is
        /// set otherwise.
        /// </summary>
        private string m_entityInfo = "";
        public string EntityInfo
        {
            get { return m_entityInfo; }
            set { m_entityInfo = value; }
        }

        /// <summary>
        /// The five insert strings are separate columns, each compared and hashed on its own, so
        /// swapping two of them makes the DTOs unequal.
        /// </summary>
        private string m_insert1 = "";
        public string Insert1
        {
            get { return m_insert1; }
            set { m_insert1 = value; }
        }

        private string m_insert2 = "";
        public string Insert2
        {
            get { return m_insert2; }
            set { m_insert2 = value; }
        }

        private string m_insert3 = "";
        public string Insert3
        {
            get { return m_insert3; }
            set { m_insert3 = value; }
        }

        private string m_insert4 = "";
        public string Insert4
        {
            get { return m_insert4; }
            set { m_insert4 = value; }
        }

        private string m_insert5 = "";
        public string Insert5
        {
            get { return m_insert5; }
            set { m_insert5 = value; }
        }        
        
        private string m_messageCode = "";
        public string MessageCode
        {
            get { return m_messageCode; }
            set { m_messageCode = value; }
        }

        private int m_number = 0;
        public int Number
        {
            get { return m_number; }
            set { m_number = value; }
        }

        private bool m_outstanding = false;
        public bool Outstanding
        {
            get { return m_outstanding; }
            set { m_outstanding = value; }
        }

        private string m_source = "";
        public string Source
        {
            get { return m_source; }
            set { m_source = value; }
        }

        private string m_userName = "";
        public string UserName
        {
            get { return m_userName; }
            set { m_userName = value; }
        }

        #region constructors
        /// <summary>
        /// Leaves every field at its initializer value.
        /// </summary>
        public ErrorDto()
        {

        }
        #endregion constructors

        /// <summary>
        /// Reports the interface IErrorDto rather than the concrete class.
        /// </summary>
        public override Type IDtoType
        {
            get { return typeof(IErrorDto); }
        }

        #region Database
        public override void SaveToDataRow(DataRow dr, IMemberToColumnMap nameMap)
        {
            base.SaveToDataRow(dr, nameMap);
            // Values are written in declaration order after the base call; each column name comes
            // from the literal field name, so renaming a field leaves its key unchanged.
            dr[nameMap.FindColumnName("m_alertTime")] = m_alertTime;
            dr[nameMap.FindColumnName("m_computerId")] = m_computerId;
            dr[nameMap.FindColumnName("m_entityInfo")] = m_entityInfo;
            dr[nameMap.FindColumnName("m_insert1")] = m_insert1;
            dr[nameMap.FindColumnName("m_insert2")] = m_insert2;
            dr[nameMap.FindColumnName("m_insert3")] = m_insert3;
            dr[nameMap.FindColumnName("m_insert4")] = m_insert4;
            dr[nameMap.FindColumnName("m_insert5")] = m_insert5;
            dr[nameMap.FindColumnName("m_messageCode")] = m_messageCode;
            dr[nameMap.FindColumnName("m_number")] = m_number;
            dr[nameMap.FindColumnName("m_outstanding")] = m_outstanding;
            dr[nameMap.FindColumnName("m_source")] = m_source;
            dr[nameMap.FindColumnName("m_userName")] = m_userName;
        }

        /// <summary>
        /// Reading overwrites every field, including the initial defaults, with values converted
        /// from the row.
        /// </summary>
        public override void ReadFromDataRow(DataRow dr, IMemberToColumnMap nameMap)
        {
            base.ReadFromDataRow(dr, nameMap);
            // Each column goes through a Utils helper matched to the field's type: dates,
            // integers, text and the boolean flag.
            m_alertTime = Utils.ObjToDateTime(dr[nameMap.FindColumnName("m_alertTime")]);
            m_computerId = Utils.ObjToInt(dr[nameMap.FindColumnName("m_computerId")]);
            m_entityInfo = Utils.ObjToString(dr[nameMap.FindColumnName("m_entityInfo")]);
            m_insert1 = Utils.ObjToString(dr[nameMap.FindColumnName("m_insert1")]);
            m_insert2 = Utils.ObjToString(dr[nameMap.FindColumnName("m_insert2")]);
            m_insert3 = Utils.ObjToString(dr[nameMap.FindColumnName("m_insert3")]);
            m_insert4 = Utils.ObjToString(dr[nameMap.FindColumnName("m_insert4")]);
            m_insert5 = Utils.ObjToString(dr[nameMap.FindColumnName("m_insert5")]);
            m_messageCode = Utils.ObjToString(dr[nameMap.FindColumnName("m_messageCode")]);
            m_number = Utils.ObjToInt(dr[nameMap.FindColumnName("m_number")]);
            m_outstanding = Utils.ObjToBool(dr[nameMap.FindColumnName("m_outstanding")]);
            m_source = Utils.ObjToString(dr[nameMap.FindColumnName("m_source")]);
            m_userName = Utils.ObjToString(dr[nameMap.FindColumnName("m_userName")]);
        }
        #endregion

        #region Comparison methods
        /// <summary>
        /// Perform a component-wise comparison of the objects
        /// </summary>
        /// <param name="obj">Another ErrorDto</param>
        /// <returns>True if the DTOs are equivalent</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Only ErrorDto or a subclass can match; another IErrorDto implementation compares
            // unequal even with the same values.
            ErrorDto errorDto = obj as ErrorDto;
            if (errorDto == null)
            {
                return false;
            }

            // DateTime == compares ticks alone, so two alert times with the same clock value but a
            // different DateTimeKind count as equal; string fields compare by value.
            return ((errorDto.AlertTime == this.AlertTime) &&
                    (errorDto.ComputerId == this.ComputerId) &&
                    (errorDto.EntityInfo == this.EntityInfo) &&
                    (errorDto.Insert1 == this.Insert1) &&
                    (errorDto.Insert2 == this.Insert2) &&
                    (errorDto.Insert3 == this.Insert3) &&
                    (errorDto.Insert4 == this.Insert4) &&
                    (errorDto.Insert5 == this.Insert5) &&
                    (errorDto.MessageCode == this.MessageCode) &&
                    (errorDto.Number == this.Number) &&
                    (errorDto.Outstanding == this.Outstanding) &&
                    (errorDto.Source == this.Source) &&
                    (errorDto.UserName == this.UserName));
        }

        public override int GetHashCode()
        {
            // Each field's hash is combined with XOR, and every term is one that Equals checks, so
            // equal DTOs hash alike. Equal values cancel out: ComputerId 7 and Number 7 give 7 ^ 7
            // = 0 for that pair.
            return AlertTime.GetHashCode()
                ^ this.ComputerId.GetHashCode()
                ^ this.EntityInfo.GetHashCode()
                ^ this.Insert1.GetHashCode()
                ^ this.Insert2.GetHashCode()
                ^ this.Insert3.GetHashCode()
                ^ this.Insert4.GetHashCode()
                ^ this.Insert5.GetHashCode()
                ^ this.MessageCode.GetHashCode()
                ^ this.Number.GetHashCode()
                ^ this.Outstanding.GetHashCode()
                ^ this.Source.GetHashCode()
                ^ this.UserName.GetHashCode();
        }
        #endregion
    }
}
