namespace Evtenia.Management.Data.Sddma
{
    using System;
    using System.Data.SqlClient;
    
    using Dali;
    using Evtenia.Management.Dali;
    using Evtenia.Management.Sddma;
    
    /// <summary>
    /// Dao layer worker for SDDMPackage.
    /// </summary>
    public sealed class SddmPackageSql : CrudPersister
    {
        #region Public Members

        /// <summary>
        /// Mark the SDDM packages of the computer as expired.
        /// </summary>
        /// <param name="computerId">Computer identity.</param>
        /// <param name="expiryTime">SDDM package is regarded as expired if its notification time stamp is older than this value.</param>
        internal void SetSddmPackagesExpire( int computerId, DateTime expiryTime )
        {
            // This procedure changes data, so it runs inside a transaction rather than through a
            // plain Execute.
            GeneralCommandMetadata command =
                new GeneralCommandMetadata( "dbo.SDDMPackagesExpire" );
            command.AddParameter( "@ComputerID", computerId );
            command.AddParameter( "@ExpiryTime", expiryTime );
            // The transaction covers the whole procedure call, so the packages of one computer are
            // updated together.
            ExecuteWithTransaction( command );
        }


        #endregion

    }

}
