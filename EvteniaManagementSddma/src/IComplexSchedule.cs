/*
 * COM-visible weekly schedule value object, also hashable and validatable. It holds one day
 * schedule per day of the week and exposes them both as a collection and as seven named
 * properties.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true)]
    [Guid("3411AEFE-FFED-4f4b-82BE-064425837DB7")]
    public interface IComplexSchedule : IValueObject, IHashableObject, IValidatable
    {
        #region Collection Accessors
        
        IEnumerable DaySchedules { get; }

        void AddDaySchedule(IDaySchedule dayScheduleArg);        
        void RemoveDaySchedule(IDaySchedule dayScheduleArg);
        void RemoveAllDaySchedules();        
        /// <summary>
        /// Takes a single day schedule to use for every day, unlike the seven per-day setters
        /// below.
        /// </summary>
        void SetEverydaySchedule(IDaySchedule dayScheduleArg);

        #endregion

        #region Complex Schedule Accessors

        IDaySchedule MondaySchedule { get; set; }
        IDaySchedule TuesdaySchedule { get; set; }
        IDaySchedule WednesdaySchedule { get; set; }
        IDaySchedule ThursdaySchedule { get; set; }
        IDaySchedule FridaySchedule { get; set; }
        IDaySchedule SaturdaySchedule { get; set; }
        IDaySchedule SundaySchedule { get; set; }

        #endregion
    }
}
