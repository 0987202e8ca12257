/*
 * Reaches system variables either as typed objects or by string name as string, bool or numeric
 * values. Callers can check whether a name is valid, exists or is read-only before reading or
 * setting it.
 */
using System;

namespace Evtenia.Management
{
    [System.Runtime.InteropServices.Guid("DF613ACC-DA1C-45ac-8B0C-ECBEF58C1553")]
    [System.Runtime.InteropServices.ComVisible(true)]
	public interface ISystemEnvironment
	{
        /// <summary>
        /// These two typed lookups are hidden from COM, while the name-based accessors stay visible
        /// through the interface's COM attributes.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
		ISystemVariable GetSystemVariable(SystemVariableName name);
        [System.Runtime.InteropServices.ComVisible(false)]
        ISystemVariableStore GetSystemVariableStore(SystemVariableStoreName name);

        bool IsValidName(string nameArg);

        string GetStringValue(string nameArg);
        bool   GetBoolValue(string nameArg);
        int    GetNumericValue(string nameArg);

        /// <summary>
        /// Each Try variant returns a bool and passes the value back through its out parameter.
        /// </summary>
        bool TryGetStringValue(string nameArg, out string valueArg);
        bool TryGetBoolValue(string nameArg, out bool valueArg);
        bool TryGetNumericValue(string nameArg, out int valueArg);

        bool Exists(string nameArg);
        bool IsReadOnly(string nameArg);

        void SetStringValue(string nameArg, string valueArg);
        void SetBoolValue(string nameArg, bool valueArg);
        void SetNumericValue(string nameArg, int valueArg);

        /// <summary>
        /// These setters mirror the Set methods but return a bool.
        /// </summary>
        bool TrySetStringValue(string nameArg, string valueArg);
        bool TrySetBoolValue(string nameArg, bool valueArg);
        bool TrySetNumericValue(string nameArg, int valueArg);
	}
}
