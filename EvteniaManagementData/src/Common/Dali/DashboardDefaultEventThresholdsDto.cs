/*
 * Holds one event type with its threshold as a unit-of-work object, and copies both to and from a
 * DataRow whose columns are found through an IMemberToColumnMap. Equality and hashing use just
 * these two integers.
 */
using System;
using System.Data;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Data.Common.Dali
{
    public class DashboardDefaultEventThresholdsDto : UnitOfWorkObject, IDashboardDefaultEventThresholdsDto
    {
        public DashboardDefaultEventThresholdsDto()
        {

        }
        int m_eventType;
        public int EventType
        {
            get { return m_eventType; }
            set { m_eventType = value; }
        }
        
        int m_threshold;
        public int Threshold
        {
            get { return m_threshold; }
            set { m_threshold = value; }
        }
        public override Type IDtoType
        {
            get { return typeof(IDashboardDefaultEventThresholdsDto); }
        }
         
        public override
        void SaveToDataRow(DataRow dr, IMemberToColumnMap nameMap) 
        {
            base.SaveToDataRow(dr, nameMap);
            // The keys passed to FindColumnName are the field names written as string literals, so
            // renaming a field leaves its column key unchanged.
            dr[nameMap.FindColumnName("m_eventType")] = m_eventType;
            dr[nameMap.FindColumnName("m_threshold")] = m_threshold;
        }
       
        public override
        void ReadFromDataRow(DataRow dr, IMemberToColumnMap nameMap)
        {
            base.ReadFromDataRow(dr, nameMap);
            m_eventType = Utils.ObjToInt(dr[nameMap.FindColumnName("m_eventType")]);
            m_threshold = Utils.ObjToInt(dr[nameMap.FindColumnName("m_threshold")]);
        }     
        /// <summary>
        /// Matches this class or a subclass; values inherited from UnitOfWorkObject play no part in
        /// the comparison.
        /// </summary>
        public override bool Equals(object obj) 
        {
            if (obj == null)
            {
                return false;
            }
            DashboardDefaultEventThresholdsDto otherDto = obj as DashboardDefaultEventThresholdsDto;
            if (otherDto == null)
            {
                return false;
            }

            return (((otherDto.EventType == this.EventType) &&
                      (otherDto.Threshold == this.Threshold)));

        }
        public override int GetHashCode() 
        {
            // int.GetHashCode returns the value itself, so EventType 5 and Threshold 3 give 5 ^ 3
            // = 6; equal DTOs always hash alike.
            return this.EventType.GetHashCode() ^ this.Threshold.GetHashCode();
        }        
    }
}
