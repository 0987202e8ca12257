/*
 * Exposes database access settings to COM callers by forwarding every property to the
 * DatabaseAccessConfiguration held by the internal Dac holder. Nothing is cached here: each get
 * and set goes through the holder at call time. Dac must therefore be assigned before any other
 * member is used, or a NullReferenceException follows.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Evtenia.Management.Services.Com
{
    [ComVisible(true)]
    public sealed class DatabaseAccessConfiguration : IDatabaseAccessConfiguration
    {
        private DatabaseAccessConfigurationHolder dac;

        public string Connection
        {
            get
            {
                return dac.DatabaseAccessConfiguration.ExternalConnectionString;
            }
            set
            {
                dac.DatabaseAccessConfiguration.ExternalConnectionString = value;
            }
        }

        /// <summary>
        /// Values pass straight through, and no range check is made on this or the other numeric
        /// settings.
        /// </summary>
        public int CommandTimeout
        {
            get
            {
                return dac.DatabaseAccessConfiguration.CommandTimeout;
            }
            set
            {
                dac.DatabaseAccessConfiguration.CommandTimeout = value;
            }
        }

        public int ExecutionRetryNumber
        {
            get
            {
                return dac.DatabaseAccessConfiguration.ExecutionRetryNumber;
            }
            set
            {
                dac.DatabaseAccessConfiguration.ExecutionRetryNumber = value;
            }
        }

        public int MilisecondsToWaitBeforeRetry
        {
            get
            {
                return dac.DatabaseAccessConfiguration.MilisecondsToWaitBeforeRetry;
            }
            set
            {
                dac.DatabaseAccessConfiguration.MilisecondsToWaitBeforeRetry = value;
            }
        }

        public void SetLoggedOnUserToImpersonate(IntPtr tokenHandleArg)
        {
            // Replaces the configured identity with one built from the given Windows token handle.
            // UserIdentity below returns the same stored object.
            dac.DatabaseAccessConfiguration.UserIdentity = new WindowsIdentity(tokenHandleArg);
        }

        public WindowsIdentity UserIdentity
        {
            get { return dac.DatabaseAccessConfiguration.UserIdentity; }
            set { dac.DatabaseAccessConfiguration.UserIdentity = value; }
        }

        internal DatabaseAccessConfigurationHolder Dac
        {
            get { return dac; }
            set { dac = value; }
        }
    }
}
