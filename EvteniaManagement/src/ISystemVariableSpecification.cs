/*
 * Describes a system variable by its name, data type, storage key, read-only flag and default
 * value.
 */
using System;

namespace Evtenia.Management
{
    public interface ISystemVariableSpecification
    {
        SystemVariableName Name { get; }

        SystemVariableDataType DataType { get; }
        
        string StorageKey { get; }

        Boolean IsReadOnly { get; }

        Object DefaultValue { get; }
    }
}
