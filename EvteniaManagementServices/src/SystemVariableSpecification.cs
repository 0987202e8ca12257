/*
 * Describes a system variable: its name, data type, read-only flag, storage key and default value,
 * all fixed at construction.
 */
using System;
using System.Diagnostics.Contracts;

namespace Evtenia.Management.Services
{
    internal class SystemVariableSpecification : ISystemVariableSpecification
    {
        private readonly SystemVariableName name;
        private readonly SystemVariableDataType dataType;
        private readonly bool readOnly;
        private readonly string storageKey;
        private object defaultValue;
        
        public SystemVariableSpecification(SystemVariableName name, SystemVariableDataType dataType, bool readOnly, string storageKey, object defaultValue)
        {
            // Contracts reject a null or empty storage key and a null default value; the default
            // is not checked against dataType here.
            Contract.Requires(!string.IsNullOrEmpty(storageKey), "storageKey cannot be null or empty.");
            Contract.Requires(defaultValue != null, "defaultValue cannot be null.");

            this.name = name;
            this.dataType = dataType;
            this.readOnly = readOnly;
            this.storageKey = storageKey;
            this.defaultValue = defaultValue;
        }

        public SystemVariableName Name
        {
            get { return this.name; }
        }

        public SystemVariableDataType DataType
        {
            get { return this.dataType; }
        }

        public string StorageKey
        {
            get { return this.storageKey; }
        }

        public bool IsReadOnly
        {
            get { return this.readOnly; }
        }

        public object DefaultValue
        {
            get { return this.defaultValue; }
        }

        /// <summary>
        /// Checks whether a value fits a declared data type by its runtime type.
        /// </summary>
        public static bool IsSameDataType(object value, SystemVariableDataType dataType)
        {
            // A string counts as the same type only when dataType is String.
            if ((value is String) && (dataType == SystemVariableDataType.String))
            {
                return true;
            }
            else if (value is Int32)
            {
                return true;
            }
            else
            {
                // Values that are neither string nor Int32, including null, return false.
                return false;
            }
        }
    }
}
