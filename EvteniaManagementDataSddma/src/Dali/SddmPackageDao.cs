#region Using directives

using System;

using Evtenia.Management.Dali;
using Evtenia.Management.Sddma.Dali;

using log4net;

#endregion

#region Public SddmPackageDao

namespace Evtenia.Management.Data.Sddma.Dali
{
    /// <summary>
    /// Data Access Object for the SddmPackage.
    /// </summary>
    public class SddmPackageDao : TDaoEx<ISddmPackageDto, SddmPackageDto, SddmPackageSql, SddmPackageDataDefinition>, ISddmPackageDao
    {
        #region Construction

        /// <summary>
        /// Create a new instance of <see cref="SddmPackageDao"/>.
        /// </summary>
        /// <param name="scc">
        /// Database access context.
        /// </param>
        internal SddmPackageDao( ISqlConnectionContext scc ) : base( scc ) { }

        #endregion

        #region ISddmPackageDao Members

        /// <summary>
        /// Mark the Sddm packages of the computer as expired.
        /// </summary>
        /// <param name="computerId">Computer identity.</param>
        /// <param name="expiryTime">SDDM package is regarded as expired if its notification time stamp is older than this value.</param>
        public void SetSddmPackagesExpire( int computerId, DateTime expiryTime )
        {
            SddmPackageSql sddmPackageSql = new SddmPackageSql();
            sddmPackageSql.SqlConnectionContext = SqlContext;
            // The stored procedure decides which packages count as expired; expiryTime is the
            // cut-off for notification time stamps.
            sddmPackageSql.SetSddmPackagesExpire( computerId, expiryTime );
        }

        #endregion

        #region Logging

        /// <summary>
        /// The logger is keyed on the declaring type, found by reflection at type initialisation.
        /// </summary>
        private static readonly ILog m_log = LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType );

        #endregion
    }
}

#endregion
