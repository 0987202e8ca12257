/*
 * Holds one run's settings as mutable properties over private fields, with the constructor filling
 * in defaults from Constants. Action and Category start at the purge and default values, Limit at
 * 10000 and History at -1, while Type and Code stay null until set.
 */
using System.Diagnostics.CodeAnalysis;

namespace Evtenia.PurgeDB
{
    [SuppressMessage( "Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces" )]
    public class Configuration
    {
        #region Member Variables

        private string action;         //Just purge or delete as well
        private string category;
        private string eventObjectType;
        /// <summary>
        /// Nullable, so an absent code stays distinct from a code of zero.
        /// </summary>
        private int? eventObjectCode;
        private int historyLength;      // History length in days
        private int purgeLimit;

        #endregion Member Variables

        #region Constructors

        public Configuration()
        {
            Action = Constants.DefaultAction;       // Default is to purge
            Category = Constants.DefaultCategory;         // Default process category
            Limit = Constants.DefaultLimit;              // Default purge limit
            // The setter does no range check, so 0 or negative values assigned later are stored as
            // given.
            History = -1;               // Default history length is not set
        }

        #endregion Constructors

        #region Public Properties

        public string Category
        {
            get { return category; }
            set { category = value; }
        }

        public string Action
        {
            get { return action; }
            set { action = value; }
        }

        [SuppressMessage( "Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods" )]
        public string Type
        {
            get { return eventObjectType; }
            set { eventObjectType = value; }
        }

        public int? Code
        {
            get { return eventObjectCode; }
            set { eventObjectCode = value; }
        }

        public int History
        {
            get { return historyLength; }
            set { historyLength = value; }
        }

        public int Limit
        {
            get { return purgeLimit; }
            set { purgeLimit = value; }
        }

        #endregion Public Properties
    }
}
