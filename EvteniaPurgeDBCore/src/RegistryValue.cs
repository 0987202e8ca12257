namespace Evtenia.PurgeDB.Core
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
    using System.Text;
    using Microsoft.Win32;

    /// <summary>
    /// Reads a value from the registry.
    /// </summary>
    public static class RegistryValue
    {
        /// <summary>
        /// ERROR_BAD_PATHNAME
        /// </summary>
        internal static int SYSTEM_ERROR_BAD_PATHNAME = 161;

        /// <summary>
        /// Queries the value of an open registry key.
        /// </summary>
        /// <param name="hKey">Handle to an open registry key.</param>
        /// <param name="subKey">Name of the registry key to be opened.</param>
        /// <param name="options">Specifies the option to apply when opening the key.</param>
        /// <param name="sam">A mask that specifies the desired access rights to the key to be opened.</param>
        /// <param name="phkResult">Handle to the specified registry key.</param>
        /// <returns>A system error code or ERROR_SUCCESS if the function is successful..</returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1060:MovePInvokesToNativeMethodsClass")]
        [SuppressMessage(
            "Microsoft.Portability",
            "CA1901:PInvokeDeclarationsShouldBePortable",
            MessageId = "0",
            Justification = "The tool is compiled as x86 only.")]
        [DllImport("advapi32.dll", SetLastError = false, CharSet = CharSet.Unicode, ThrowOnUnmappableChar = true)]
        internal static extern int RegOpenKeyEx(
            RegistryHive hKey,
            string subKey,
            uint options,
            RegSAM sam,
            out IntPtr phkResult);

        /// <summary>
        /// Retrieves the type and data for the specified value name associated with an open registry key.
        /// It can also retrieve the length, in bytes, of the data associated with that value name.
        /// </summary>
        /// <param name="hKey">Handle to an open registry key.</param>
        /// <param name="lpValueName">The name of the registry value.</param>
        /// <param name="lpReserved">This parameter is reserved and must be NULL.</param>
        /// <param name="lpType">A pointer to a variable that receives a code indicating the type of data stored in the specified value.</param>
        /// <param name="lpData">A pointer to a buffer that receives the value's data.</param>
        /// <param name="lpcbData">A pointer to a variable that specifies the size of the buffer that receives the value's data, in bytes.</param>
        /// <returns>A system error code or ERROR_SUCCESS if the function is successful.</returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1060:MovePInvokesToNativeMethodsClass")]
        [SuppressMessage(
            "Microsoft.Portability",
            "CA1901:PInvokeDeclarationsShouldBePortable",
            MessageId = "2",
            Justification = "The tool is compiled as x86 only.")]
        [DllImport("advapi32.dll", SetLastError = false, CharSet = CharSet.Unicode, ThrowOnUnmappableChar = true)]
        internal static extern int RegQueryValueEx(
            IntPtr hKey,
            string lpValueName,
            int lpReserved,
            out uint lpType,
            StringBuilder lpData,
            ref uint lpcbData);

        /// <summary>
        /// Closes a handle to the specified registry key.
        /// </summary>
        /// <param name="hKey">[in] Handle to an open registry key.</param>
        /// <returns>A system error code or ERROR_SUCCESS if the function is successful.</returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1060:MovePInvokesToNativeMethodsClass")]
        [DllImport("advapi32.dll", SetLastError = false)]
        internal static extern int RegCloseKey(IntPtr hKey);

        /// <summary>
        /// Reads a value from the registry.
        /// </summary>
        /// <param name="registryHive">The registry hive.</param>
        /// <param name="subKey">The registry path.</param>
        /// <param name="valueName">The name of the value to read.</param>
        /// <returns>The value as a string.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "subKey")]
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "Evtenia.PurgeDB.Core.RegistryValue.RegCloseKey(System.IntPtr)")]
        public static string ReadRegistryValue(RegistryHive registryHive, string subKey, string valueName)
        {
            IntPtr key;
            string value;

            // The 32-bit registry view is requested explicitly, so on 64-bit Windows the value is
            // read from the same place whether or not the process runs under WOW64. The
            // handle-based declaration also relies on the x86-only build.
            int result = RegOpenKeyEx(registryHive, subKey, 0, RegSAM.WOW64_32Key | RegSAM.Read, out key);
            // Zero is ERROR_SUCCESS. Only in this branch does the key handle exist, so it is the
            // only branch that closes it.
            if (result == 0)
            {
                // dataSize is in bytes, while the StringBuilder capacity is in characters. Under
                // Unicode marshalling, 1024 bytes is 512 characters, so a longer value makes the
                // query fail and surfaces as the missing-value error below.
                uint dataSize = 1024;
                StringBuilder lpData = new StringBuilder(1024);
                uint lpType;

                // lpType is not checked, so a value stored as something other than a string is
                // still turned into text.
                if (RegQueryValueEx(key, valueName, 0, out lpType, lpData, ref dataSize) == 0)
                {
                    value = lpData.ToString();
                }
                else
                {
                    // The key is closed before throwing so the handle does not leak. The result of
                    // RegCloseKey is ignored, which is why the CA1806 suppression sits on the
                    // method.
                    RegCloseKey(key);
                    // Any query failure, whether the value is absent or too large for the buffer,
                    // is reported as a missing value.
                    throw new ArgumentException("The registry value " + valueName + " does not exist at " + registryHive + ".");
                }

                RegCloseKey(key);
            }
            else if (result == SYSTEM_ERROR_BAD_PATHNAME)
            {
                // Only ERROR_BAD_PATHNAME is reported as a bad path. A key that is not found
                // returns a different code and ends up in the generic branch below.
                throw new ArgumentException("The registry path " + subKey + " does not exist.");
            }
            else
            {
                // The raw Windows error code is kept in the message, because this branch covers
                // every other failure, for example access denied or a key that does not exist.
                throw new Exception("Unknown Windows error when trying to read registry value. Error code: " + result + ".");
            }

            return value;
        }

        /// <summary>
        /// Registry key registry SAM flags.
        /// </summary>
        [Flags]
        internal enum RegSAM : int
        {
            /// <summary>
            /// Required to query the values of a registry key
            /// </summary>
            QueryValue = 0x0001,

            /// <summary>
            /// Required to create, delete, or set a registry value
            /// </summary>
            SetValue = 0x0002,

            /// <summary>
            /// Required to create a subkey of a registry key.
            /// </summary>
            CreateSubKey = 0x0004,

            /// <summary>
            /// Required to enumerate the subkeys of a registry key
            /// </summary>
            EnumerateSubKeys = 0x0008,

            /// <summary>
            /// Required to request change notifications for a registry key or for subkeys of a registry key
            /// </summary>
            Notify = 0x0010,

            /// <summary>
            /// Required to create a symbolic link to a registry key
            /// </summary>
            CreateLink = 0x0020,

            /// <summary>
            /// Indicates that an application on 64-bit Windows operating systems should operate on the 32-bit registry view.
            /// </summary>
            WOW64_32Key = 0x0200,

            /// <summary>
            /// Indicates that an application on 64-bit Windows operating systems should operate on the 64-bit registry view.
            /// </summary>
            WOW64_64Key = 0x0100,

            /// <summary>
            /// Mask of both registry view flags.
            /// </summary>
            WOW64_Res = WOW64_32Key | WOW64_64Key,

            /// <summary>
            /// Combines the StandardRightsRead, KeyQueryValue, KeyEnumerateSubKeys and KeyNotify values.
            /// </summary>
            Read = 0x20019,

            /// <summary>
            /// Same as Read
            /// </summary>
            Execute = 0x20019,

            /// <summary>
            /// Combines the StandardRightsWrite, KeySetValue, and KeyCreateSubKey values.
            /// </summary>
            Write = 0x20006,

            /// <summary>
            /// Combines the STANDARD_RIGHTS_ALL, KEY_QUERY_VALUE, KEY_SET_VALUE, KEY_CREATE_SUB_KEY, KEY_ENUMERATE_SUB_KEYS, KEY_NOTIFY, and KEY_CREATE_LINK access rights.
            /// </summary>
            AllAccess = 0xF003F
        }
    }
}
