/*
 * Presents another system variable through a conversion: reads pass the underlying value through
 * the converter, while writes and all timestamps go straight to the underlying variable. The
 * specification part is always marked read-only by the base constructor call.
 */
using System;
using System.Diagnostics.Contracts;
using ContractHelper = System.Diagnostics.Contracts.Contract;

namespace Evtenia.Management.Services
{
    internal class DerivedSystemVariable : SystemVariableSpecification, ISystemVariable
    {
        public delegate object Converter(Object value);

        private readonly ISystemVariable actualVariable;
        private readonly Converter converter;

        /// <summary>
        /// Both the wrapped variable and the converter are required; the name, type, key and
        /// default given here are kept separately from the wrapped variable's own.
        /// </summary>
        public DerivedSystemVariable(SystemVariableName name, SystemVariableDataType dataType, string storageKey, object defaultValue, ISystemVariable actualVariable, Converter converter)
            : base(name, dataType, true, storageKey, defaultValue)
        {
            ContractHelper.Requires(actualVariable != null);
            ContractHelper.Requires(converter != null);

            this.actualVariable = actualVariable;
            this.converter = converter;
        }
        
        #region ISystemVariable Members

        public object Value
        {
            get
            {
                return this.converter(this.actualVariable.Value);
            }
            set
            {
                // The assigned value is stored unconverted, so with a converter that negates a
                // bool, assigning true stores true and reading back yields false.
                this.actualVariable.Value = value;
            }
        }

        public DateTime LastValueSetTime
        {
            get { return this.actualVariable.LastValueSetTime; }
        }
        
        public DateTime LastRefreshedTime
        {
            get { return this.actualVariable.LastRefreshedTime; }
            set { this.actualVariable.LastRefreshedTime = value; }
        }

        public DateTime LastPersistedTime
        {
            get { return this.actualVariable.LastPersistedTime; }
            set { this.actualVariable.LastPersistedTime = value; }
        }
        #endregion

    }
}
