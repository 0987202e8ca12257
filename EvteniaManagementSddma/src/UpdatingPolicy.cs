using System;

namespace Evtenia.Management.Sddma
{
    using Evtenia.Management.Dali;
    using Evtenia.Management.DomainInfrastructure;
    using Evtenia.Management.Protocol;
    using Evtenia.Management.Protocol.Parser;

    /// <summary>
    /// Instances of this class hold all information about product updating.
    /// </summary>
    public class UpdatingPolicy : Policy, IUpdatingPolicy
    {
        /// <summary>
        /// The policy type string to use when serializing instances of this class.
        /// </summary>
        public const string PolicyTypeString = "UpdatingPolicy";

        private ISubscriptionPolicy subscriptionPolicy;

        #region Constructors

        /// <summary>
        /// Initializes the revision id
        /// </summary>
        public UpdatingPolicy( string name ) : base( name, PolicyType.ComputerUpdating )
        {
            Contract.Requires( !string.IsNullOrEmpty( name ) );

            // Members are set to defaults here, but the subscription policy stays null until it is
            // assigned.
            InitializeMembers();
        }

        #endregion

        #region Object Member Initializers

        private IUpdateLocations updateLocations;
        private bool loggingEnabled;
        private int logMaxSize;
        private LogLevel logLevel;
        private int numDaysToKeepLog;
        private bool updateAutomatically;
        private int updateFrequency;
        private bool checkForProductUpdatesOnDialUp;
        private bool usePrimaryInstallSource;
        private string alternativeInstallPath;
        private bool useIntelligentUpdating;

        /// <summary>
        /// Used to initialize object members to default values.
        /// </summary>
        private void InitializeMembers()
        {
            subscriptionPolicy = null;
            // Defaults: logging on, 1 as maximum log size, Normal level, logs kept 1 day,
            // automatic updates every 5, primary install source, intelligent updating off.
            updateLocations = new UpdateLocations();
            loggingEnabled = true;
            logMaxSize = 1;
            logLevel = LogLevel.Normal;
            numDaysToKeepLog = 1;
            updateAutomatically = true;
            updateFrequency = 5;
            checkForProductUpdatesOnDialUp = false;
            usePrimaryInstallSource = true;
            alternativeInstallPath = string.Empty;
            useIntelligentUpdating = false;
        }

        #endregion

        #region Public Methods for UpdatingPolicy

        /// <summary>
        /// Get and set the SubscriptionPolicy.
        /// Valid Values: Any SubscriptionPolicy.
        /// </summary>
        public ISubscriptionPolicy SubscriptionPolicy
        {
            get
            {
                // This guarantee fails on a fresh or reset policy until a subscription policy has
                // been assigned.
                Contract.Ensures(subscriptionPolicy != null);

                return subscriptionPolicy;
            }

            set
            {
                Contract.Requires(value != null);

                subscriptionPolicy = value;
            }
        }

        /// <summary>
        /// Get and set the update locations of this updating policy.
        /// </summary>
        /// <value>
        /// The update locations.
        /// </value>
        public IUpdateLocations UpdateLocations
        {
            get 
            {
                Contract.Ensures(updateLocations != null);

                return updateLocations;
            }

            set 
            {
                Contract.Requires(value != null);

                updateLocations = value;
            }
        }

        /// <summary>
        /// Get and set whether logging is enabled.
        /// Valid Values: true - Log File Will Be Generated, false - Log File Won’t Be Generated.
        /// </summary>
        public bool LoggingEnabled
        {
            get
            {
                return loggingEnabled;
            }

            set
            {
                loggingEnabled = value;
            }
        }

        /// <summary>
        /// Get and set the maximum size of the log file 
        /// Valid Values: Any integer number between 1 - 99, inclusive.
        /// </summary>
        public int LogMaxSize
        {
            get
            {
                return logMaxSize;
            } 

            set
            {
                // Out-of-range values throw ArgumentException and leave the stored value
                // unchanged.
                if (value < 1 || value > 99)
                    throw new ArgumentException("Value should be a number between 1 and 99 (inclusive).");

                logMaxSize = value;
            }
        }

        /// <summary>
        /// Get and set the level of the log. 
        /// Valid Values: Normal, Detailed, Debug.
        /// </summary>
        public LogLevel PolicyLogLevel
        {
            get
            {
                return logLevel;
            }

            set
            {
                logLevel = value;
            }
        }

        /// <summary>
        /// Get and set the number of days to keep old log files.
        /// Valid Values: Any integer number between 1 - 100, inclusive
        /// </summary>
        public int NumberOfDaysToKeepLog
        {
            get
            {
                return numDaysToKeepLog;
            }

            set
            {
                // Out-of-range values throw ArgumentException and leave the stored value
                // unchanged.
                if (value < 1 || value > 100) throw new ArgumentException("Value should be number between 1 and 100 (inclusive).");
                numDaysToKeepLog = value;
            }
        }

        /// <summary>
        /// Get and set whether check for product updates automatically 
        /// Valid Values: true - Check For Product Updates Automatically, false - Won’t Check For Product Updates Automatically.
        /// </summary>
        public bool UpdateAutomatically
        {
            get
            {
                return updateAutomatically;
            }

            set
            {
                updateAutomatically = value;
            }
        }

        /// <summary>
        /// Get and set the value for how frequent will updates be checked automatically.
        /// Valid Values: Any integer number between 1 - 9999, inclusive
        /// </summary>
        public int UpdateFrequency
        {
            get
            {
                return updateFrequency;
            }

            set
            {
                // Out-of-range values throw ArgumentException and leave the stored value
                // unchanged.
                if (value < 1 || value > 9999)
                    throw new ArgumentException("Value must be a number between 1 and 9999 (inclusive).");

                updateFrequency = value;
            }
        }

        /// <summary>
        /// Get and set the value for whether to check for product updates on dial up
        /// Valid Values: true - Enabled, false - Disabled.
        /// </summary>
        public bool CheckForProductUpdatesOnDialUp
        {
            get
            {
                return checkForProductUpdatesOnDialUp;
            }

            set
            {
                checkForProductUpdatesOnDialUp = value;
            }
        }
        
        /// <summary>
        /// Get and set the value for whether primary install source should be used
        /// Valid Values: true - Use Primary Install Source, false - Use Alternative Install Source.
        /// </summary>
        public bool UsePrimaryInstallSource
        {
            get
            {
                return usePrimaryInstallSource;
            }

            set
            {
                usePrimaryInstallSource = value;
            }
        }

        /// <summary>
        /// Get and set the alternative install source path.
        /// Valid Values: Any path.
        /// </summary>
        public string AlternativeInstallPath
        {
            get
            {
                Contract.Ensures(alternativeInstallPath != null);

                return alternativeInstallPath;
            }

            set
            {
                Contract.Requires(value != null);

                alternativeInstallPath = value;
            }
        }

        /// <summary>
        /// Get and set the value for whether to use intelligent updating
        /// Valid Values: true - Enabled, false - Disabled.
        /// </summary>
        public bool UseIntelligentUpdating
        {
            get
            {
                return useIntelligentUpdating;
            }

            set
            {
                useIntelligentUpdating = value;
            }
        }

        #endregion

        #region Methods Required by Policy

        /// <inheritdoc/>
        public override void Reset()
        {
            // Reset also sets the subscription policy back to null, and a new revision id is
            // created after the values change.
            InitializeMembers();
            RegenerateRevisionId();
        }

        #endregion
        
        #region Methods Required by ValueObject

        /// <inheritdoc/>
        public override Hash GetObjectHash()
        {
            // The subscription policy is hashed by its identity tag, the reference that is stored;
            // hashing a fresh or reset policy breaks this assertion.
            Contract.Assert(subscriptionPolicy != null);
            Contract.Assert(updateLocations != null);
            Contract.Assert(alternativeInstallPath != null);

            var objectHash =
                Hasher.Create()
                .With(logMaxSize)
                .With(loggingEnabled)
                .With((int)logLevel)
                .With(numDaysToKeepLog)
                .With(updateAutomatically)
                .With(updateFrequency)
                .With(checkForProductUpdatesOnDialUp)
                .With(usePrimaryInstallSource)
                .With(alternativeInstallPath)
                .With(updateLocations)
                .With(useIntelligentUpdating)
                .With(subscriptionPolicy.IdentityTag)
                .Digest();

            // Combine the updating policy hash codes with their parent (the policy hash codes).
            return Hasher.Combine(objectHash, base.GetObjectHash());
        }

        #endregion
    }
}
