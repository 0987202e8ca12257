/*
 * Maps a requested DAO interface type to a new DAO bound to the session's SQL connection context.
 * It covers this module's nine DAO interfaces and hands every other type to the base, which logs
 * and throws ArgumentException. Each call creates a new DAO, and nothing is cached here.
 */
using System;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.Dali;
using Evtenia.Management.Data.Dali;

namespace Evtenia.Management.Data.Common.Dali
{
    /// <summary>
    /// DaoObjectCreator
    /// </summary>
    public class DaoObjectCreator : Data.Dali.DaoObjectCreator
    {
        public DaoObjectCreator(IPersistSession persistSession)
            : base(persistSession)
        {
        }

        /// <summary>
        /// Declared with new, so it hides the protected base Create rather than overriding it.
        /// Matching uses Type equality, so only these exact interface types are recognized, and
        /// anything else reaches the base and throws.
        /// </summary>
        public new object Create(Type type)
        {
            if (type == typeof (IComputerHostDao))
            {
                return new ComputerHostDao(SqlConnectionContext);
            }
            if (type == typeof(IPolicyDao))
            {
                return new PolicyDao(SqlConnectionContext);
            }
            if (type == typeof(IDataSourceDao))
            {
                return new DataSourceDao(SqlConnectionContext);
            }
            if (type == typeof(IComputerBasedPolicyDao))
            {
                return new ComputerBasedPolicyDao(SqlConnectionContext);
            }
            if (type == typeof(IEventDao))
            {
                return new EventDao(SqlConnectionContext);
            }
            if (type == typeof(IErrorDao))
            {
                return new ErrorDao(SqlConnectionContext);
            }
            if (type == typeof(IEventTypeConfigurationDao))
            {
                return new EventTypeConfigurationDao(SqlConnectionContext);
            }
            if (type == typeof(IDashboardDefaultEventThresholdsDao))
            {
                return new DashboardDefaultEventThresholdsDao(SqlConnectionContext);
            }
            if (type == typeof(ILocalisationDao))
            {
                return new LocalisationDao(SqlConnectionContext);
            }

            return base.Create(type);
        }
    }
}
