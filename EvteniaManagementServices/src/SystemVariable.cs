/*
 * Holds a system variable's current value together with three UTC timestamps: when the value was
 * last set, last refreshed and last persisted. Assigning Value restamps the set time, while the
 * refresh and persist times change only through their own setters after construction.
 */
using System;

namespace Evtenia.Management.Services
{
    internal class SystemVariable : SystemVariableSpecification, ISystemVariable
    {
        private object value;
        private DateTime lastValueSetTime;

        private DateTime lastRefreshedTime;
        private DateTime lastPersistedTime;

        public SystemVariable(
            SystemVariableName variableName,
            SystemVariableDataType dataType,
            bool readOnly,
            string storageKey,
            object defaultValue)
            : base(variableName, dataType, readOnly, storageKey, defaultValue)
        {
            value = defaultValue;
            lastValueSetTime = DateTime.UtcNow;
            // Refresh time copies the single UtcNow reading taken for the set time, so the two
            // start exactly equal.
            lastRefreshedTime = lastValueSetTime;

            // MinValue marks the variable as never persisted, so any real set time compares later
            // than it.
            lastPersistedTime = DateTime.MinValue;
        }

        #region ISystemVariable Members

        public object Value
        {
            get { return value; }
            set
            {
                this.value = value;
                // Every assignment, even of an equal value, moves the set time forward.
                lastValueSetTime = DateTime.UtcNow;
            }
        }


        public DateTime LastValueSetTime
        {
            get { return lastValueSetTime; }
        }


        public DateTime LastRefreshedTime
        {
            get { return lastRefreshedTime; }
            set { lastRefreshedTime = value; }
        }

        public DateTime LastPersistedTime
        {
            get { return lastPersistedTime; }
            set { lastPersistedTime = value; }
        }

        #endregion
    }
}
