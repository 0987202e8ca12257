using System;
using Microsoft.Win32;
using log4net;
using Evtenia.Management.Common;
using Evtenia.Management.Services;
using System.Security;

namespace Evtenia.Management.Services
{
    /// <summary>
    /// This class is the registry utilities class used by the secret store and system variable store.
    /// </summary>
    internal static class RegistryUtils
    {
        #region Logging
        /// <summary>
        /// The logging system instance.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(RegistryUtils));
        #endregion

        /// <summary>
        /// This private static readonly member is used to lock access to shared resources.
        /// </summary>
        private static readonly object locker = new object();

        /// <summary>
        /// This private read-only member defines the key name of the registry key prefix.
        /// </summary>
        private static readonly RegistryKey RegistryRoot = Registry.LocalMachine;

        /// <summary>
        /// This private read-only member defines the machine hardware and software destination.
        /// </summary>
        private static readonly string ManagementToolsKey = @"SOFTWARE\" + (IntPtr.Size == 4 ? String.Empty : @"Wow6432Node\") + @"Evtenia\EE\Management Tools";


        /// <summary>
        /// This internal function parses the name or path of a registry value and splits out the subkey name and the value name.
        /// </summary>
        /// <param name="valuePath">A required reference to the registry value path.</param>
        /// <param name="valueName">An optional reference to the variable name.</param>
        /// <param name="subKeyPath">An optional reference to the subkey name.</param>
        private static void SplitValuePath(string valuePath, out string valueName, out string subKeyPath)
        {
            // Both slash kinds act as separators, and empty pieces are dropped. For example,
            // "a//b\c" gives the parts a, b and c.
            string[] parts = valuePath.Split(@"\/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            valueName = String.Empty;
            subKeyPath = String.Empty;

            // A trailing separator names a key, so the value name stays empty, which means the
            // key's default value.
            if (valuePath.EndsWith(@"\", StringComparison.InvariantCulture) || valuePath.EndsWith(@"/", StringComparison.InvariantCulture))
            {
                // This is a key, not a value
                subKeyPath = String.Join(@"\", parts, 0, parts.Length);
            }
            else
            {
                if (parts.Length > 0)
                {
                    // The last part is the value name and everything before it is the subkey. For
                    // example, "Sub\Name" gives the subkey "Sub" and the value "Name".
                    valueName = parts[parts.Length - 1];
                }
                if (parts.Length > 1)
                {
                    subKeyPath = String.Join(@"\", parts, 0, parts.Length - 1);
                }
            }
        }

        /// <summary>
        /// Every caller gets a newly opened key and must dispose of it. It never returns null. A
        /// missing key or denied access throws InvalidOperationException.
        /// </summary>
        public static RegistryKey GetManagementToolsKey(bool toWrite)
        {
            RegistryKey eemKey = null;
            try
            {
                // In a 32-bit process the key path has no Wow6432Node part, because registry
                // redirection already maps it there. A 64-bit process names the Wow6432Node path
                // itself so that both reach the same key.
                eemKey = RegistryRoot.OpenSubKey(ManagementToolsKey, toWrite);
            }
            catch (SecurityException ex)
            {
                String message = String.Format("User does not have access to {0} {1}\\{2}.", toWrite ? "write" : "read", RegistryRoot.Name, ManagementToolsKey);
                log.ErrorFormat("{0}. Got exception:\n{1}", message, ex);
                throw new InvalidOperationException(message);
            }
            if (eemKey == null)
            {
                String message = String.Format("Missing registry key {0}\\{1}.", RegistryRoot.Name, ManagementToolsKey);
                log.ErrorFormat("{0}. Throwing exception.", message);
                throw new InvalidOperationException(message);
            }
            return eemKey;
        }

        /// <summary>
        /// This internal function reads a registry value from the SEC EE sub key.
        /// </summary>
        /// <remarks>
        /// This method provides thread safe access to the registry, allowing the function to read a value 
        /// that is owned by another process that could be in the process of writing it. (see WriteRegistryValue)
        /// </remarks>
        /// <param name="valuePath">A required registry value path. (relative to the SEC EE subkey)</param>
        /// <param name="defaultValue">A default value to return if the value does not exist.</param>
        /// <param name="value">An optional reference to the value that was read.</param>
        /// <returns>True when the function executes successfully, otherwise false.</returns>
        public static bool ReadRegistryValue(string valuePath, object defaultValue, out object value)
        {
            Contract.Assert(valuePath != null);
            bool success = false;
            lock (locker) // make this a thread-safe critical section.
            {
                string valueName, subKeyPath;
                SplitValuePath(valuePath, out valueName, out subKeyPath);
                value = defaultValue;
                using (RegistryKey eemKey = GetManagementToolsKey(false))
                {
                    Contract.Assert(eemKey != null);
                    log.DebugFormat("Attempting to read '{0}{1}\\{2}', default value is '{3}'.",
                                    eemKey,
                                    subKeyPath.Length > 0 ? "\\" + subKeyPath : String.Empty,
                                    valueName.Length > 0 ? valueName : "(Default)",
                                    defaultValue == null ? "(null)" : defaultValue as String
                        );

                    try
                    {
                        if (subKeyPath.Length > 0)
                        {
                            // OpenSubKey returns null for a missing subkey. The
                            // NullReferenceException that follows is caught below and rethrown as
                            // InvalidOperationException.
                            using (RegistryKey eemSubKey = eemKey.OpenSubKey(subKeyPath))
                            {
                                value = eemSubKey.GetValue(valueName, defaultValue);
                            }
                        }
                        else
                        {
                            value = eemKey.GetValue(valueName, defaultValue);
                        }
                        success = true;
                    }
                    catch (Exception ex)
                    {
                        log.Error("Failed to read registry value.", ex);
                        throw new InvalidOperationException("Failed to read registry value.", ex);
                    }
                    // When the value is missing, success is still true and the default value is
                    // returned.
                    eemKey.Close();
                }
            }
            return success;
        }

        /// <summary>
        /// This internal function writes a registry value from the SEC EE sub key.
        /// </summary>
        /// <remarks>
        /// This method provides thread safe access to the registry, forcing this function to wait for lock ownership 
        /// when accessed simultaneously from multiple thread contexts. 
        /// </remarks>
        /// <param name="valuePath">A required registry value path. (relative to the SEC EE subkey)</param>
        /// <param name="value">A required reference to the value to write, maybe null to delete the value.</param>
        /// <param name="valueKind">A specification of the value kind format, text, uint32 etc.</param>
        /// <returns>True when the function executes successfully, otherwise false.</returns>
        public static bool WriteRegistryValue(string valuePath, object value, RegistryValueKind valueKind)
        {
            Contract.Assert(valuePath != null);
            lock (locker) // make this a thread-safe critical section.
            {
                string valueName, subKeyPath;
                SplitValuePath(valuePath, out valueName, out subKeyPath);
                bool success = false;
                using (RegistryKey eemKey = GetManagementToolsKey(true))
                {
                    Contract.Assert(eemKey != null);
                    log.DebugFormat("Attempting to write to '{0}{1}\\{2}', the value '{2}'.",
                                    eemKey,
                                    subKeyPath.Length > 0 ? "\\" + subKeyPath : String.Empty,
                                    valueName.Length > 0 ? valueName : "(Default)",
                                    value == null ? "(null)" : value.ToString()
                        );
                    try
                    {
                        if (value == null)
                        {
                            if (subKeyPath.Length > 0)
                            {
                                // A missing subkey gives null here as well, and it fails through
                                // the catch below.
                                using (RegistryKey eemSubKey = eemKey.OpenSubKey(subKeyPath, true))
                                {
                                    // The false argument makes deleting a value that is already
                                    // absent a silent no-op.
                                    eemSubKey.DeleteValue(valueName, false);
                                }
                            }
                            else
                            {
                                eemKey.DeleteValue(valueName, false);
                            }
                        }
                        else
                        {
                            if (subKeyPath.Length > 0)
                            {
                                using (RegistryKey eemSubKey = eemKey.OpenSubKey(subKeyPath, true))
                                {
                                    eemSubKey.SetValue(valueName, value, valueKind);
                                }
                            }
                            else
                            {
                                eemKey.SetValue(valueName, value, valueKind);
                            }
                        }
                        success = true;
                    }
                    catch (Exception ex)
                    {
                        log.Error("Failed to write registry value.", ex);
                        throw new InvalidOperationException("Failed to read registry value.", ex);
                    }
                    eemKey.Flush();
                    eemKey.Close();
                }
                return success;
            }
        }
    }
}
