/*
 * Holds a server's log settings: a record time to live and a disk usage limit with its on/off
 * switch, each range-checked by its setter and included in the object hash. InitializeMembers sets
 * the defaults for both the constructor and Reset, and Reset also generates a new revision ID.
 */
using System;

namespace Evtenia.Management.Sddma
{
    public class GeneralPolicy : ServerPolicy, IGeneralPolicy
    {
        public GeneralPolicy(IServer server) : base(server, PolicyType.UpdateManagerGeneral)
        {
            Contract.Requires(server != null);

            InitializeMembers();
        }

        public static GeneralPolicy CreateDefault(IServer server)
        {
            Contract.Requires(server != null);
            
            return new GeneralPolicy(server);
        }

        /// <summary>
        /// Performs the shared member initialization.
        /// </summary>
        private void InitializeMembers()
        {
            logRecordTimeToLive = DefaultLogRecordTimeToLive;
            logDiskUsageLimit = DefaultLogDiskUsageLimit;
            // The limit starts disabled, even though its value defaults to 500.
            logDiskUsageLimitEnabled = false;
        }

        public int LogRecordTimeToLive
        {
            get
            {
                Contract.Ensures(logRecordTimeToLive >= MinLogRecordTimeToLive && logRecordTimeToLive <= MaxLogRecordTimeToLive);
                return logRecordTimeToLive;
            }
            set
            {
                // Accepts 1 to 100 inclusive. Setting 0 or 101 throws ArgumentOutOfRangeException
                // and keeps the old value, while 100 is stored.
                if(value < MinLogRecordTimeToLive || value > MaxLogRecordTimeToLive)
                {
                    throw new ArgumentOutOfRangeException("value", "Value is out of bounds.");
                }
                logRecordTimeToLive = value;
            }
        }

        public bool IsLogDiskUsageLimitEnabled
        {
            get
            {
                return logDiskUsageLimitEnabled;
            }
            set
            {
                logDiskUsageLimitEnabled = value;
            }
        }

        public int LogDiskUsageLimit
        {
            get
            {
                Contract.Ensures(logDiskUsageLimit >= MinLogDiskUsageLimit && logDiskUsageLimit <= MaxLogDiskUsageLimit);
                return logDiskUsageLimit;
            }
            set
            {
                // Accepts 1 to 999 inclusive, checked the same way whether or not the limit is
                // enabled.
                if(value < MinLogDiskUsageLimit || value > MaxLogDiskUsageLimit)
                {
                    throw new ArgumentOutOfRangeException("value", "Value is out of bounds.");
                }
                logDiskUsageLimit = value;
            }
        }

        public override void Reset()
        {
            InitializeMembers();

            RegenerateRevisionId();
        }
        
        public override Hash GetObjectHash()
        {
            // Hashes the time to live, the limit and the enabled flag in that order, then combines
            // the result with the base hash.
            Hasher hasher = Hasher.Create().With(logRecordTimeToLive).With(logDiskUsageLimit).With(logDiskUsageLimitEnabled);

            return Hasher.Combine(hasher.Digest(), base.GetObjectHash());
        }
        
        private int logRecordTimeToLive;
        private bool logDiskUsageLimitEnabled;
        private int logDiskUsageLimit;
        
        /// <summary>
        /// Bounds and defaults shared by all instances. Each default lies inside its range, so a
        /// freshly initialized policy meets the getters' postconditions.
        /// </summary>
        private static int MinLogRecordTimeToLive = 1;
        private static int DefaultLogRecordTimeToLive = 20;
        private static int MaxLogRecordTimeToLive = 100;
        
        private static int MinLogDiskUsageLimit = 1;
        private static int DefaultLogDiskUsageLimit = 500;
        private static int MaxLogDiskUsageLimit = 999;
    }
}
