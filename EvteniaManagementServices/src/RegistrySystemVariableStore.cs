/*
 * Stores system variables as registry values. Read and Exists fetch the value at the variable's
 * StorageKey through RegistryUtils with a null default, so a missing value comes back as null. A
 * value whose type does not match the variable's DataType raises FormatException. Write maps the
 * data type to a registry value kind, writes through RegistryUtils, then reports success by
 * calling Exists.
 */
using System.Globalization;
using Microsoft.Win32;
using Evtenia.Management.Data;

namespace Evtenia.Management.Services
{
    internal class RegistrySystemVariableStore : ISystemVariableStore
    {
        public RegistrySystemVariableStore()
        {
        }

        #region ISystemVariableStore Members

        public SystemVariableStoreName Name
        {
            get { return SystemVariableStoreName.Registry; }
        }

        public bool Exists(ISystemVariableSpecification variable)
        {
            Contract.Requires(variable != null, "variable cannot be null.");

            object value = null;
            // Read failures surface as InvalidOperationException from ReadRegistryValue, so its
            // returned flag is not checked here.
            RegistryUtils.ReadRegistryValue(variable.StorageKey, null, out value);
            if (value == null)
            {
                return false;
            }
            else
            {
                // A value that is present but of the wrong type is an error, not treated as
                // absent.
                if (!SystemVariableSpecification.IsSameDataType(value, variable.DataType))
                {
                    throw new System.FormatException(System.String.Format(CultureInfo.InvariantCulture, 
                        "The value in the registry is not of the expected data type: '{0}'.", variable.DataType.ToString()));
                }
                return true;
            }
        }

        public object Read(ISystemVariableSpecification variable)
        {
            Contract.Requires(variable != null, "variable cannot be null.");

            object value = null;
            RegistryUtils.ReadRegistryValue(variable.StorageKey, null, out value);
            // Unlike Exists, a missing value is returned as null without error.
            if (value != null && !SystemVariableSpecification.IsSameDataType(value, variable.DataType))
            {
                throw new System.FormatException(System.String.Format(CultureInfo.InvariantCulture, 
                        "The value in the registry is not of the expected data type: '{0}'.", variable.DataType.ToString()));
            }
            return value;
        }

        public bool Write(ISystemVariableSpecification variable, object value)
        {
            Contract.Requires(variable != null, "variable cannot be null.");

            // The read-only check runs before any registry access, so a read-only variable is
            // never touched.
            if (variable.IsReadOnly)
            {
                throw new ReadOnlyException(System.String.Format(CultureInfo.InvariantCulture, 
                    "The system variable '{0}' is read only.", variable.Name.ToString()));
            }

            RegistryValueKind valueKind = RegistryValueKind.Unknown;
            switch (variable.DataType)
            {
                case SystemVariableDataType.String:
                    valueKind = RegistryValueKind.String;
                    break;
                case SystemVariableDataType.Number:
                // Number and Flag share the DWORD kind.
                case SystemVariableDataType.Flag:
                    valueKind = RegistryValueKind.DWord;
                    break;
                default:
                    Contract.Assert(false, "Unknown enumeration value.");
                    break;
            }
            // A null value makes WriteRegistryValue delete the registry value, so Exists then
            // returns false.
            RegistryUtils.WriteRegistryValue(variable.StorageKey, value, valueKind);

            // The result reflects the registry after the write and can also throw FormatException
            // if the stored type differs from DataType.
            return Exists(variable);
        }

        #endregion
    }
}
