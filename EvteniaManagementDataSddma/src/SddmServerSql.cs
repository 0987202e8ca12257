#region Using directives

using System.Data;
using System.Data.SqlClient;

using Evtenia.Management.Dali;
using Evtenia.Management.Sddma;

#endregion

#region Public ServerSql

namespace Evtenia.Management.Data.Sddma
{
    /// <summary>
    /// Dao layer worker for Sddm Servers.
    /// </summary>
    public sealed class SddmServerSql : CrudPersister
    {
        #region Construction

        /// <summary>
        /// Creates a new instance of <see cref="SddmServerSql"/>.
        /// </summary>
        public SddmServerSql() {}

        #endregion

        #region Public Methods

        /// <summary>
        /// Fetch all sddm servers.
        /// </summary>
        /// <returns>
        /// A DataTable containing all servers.
        /// </returns>
        internal DataTable FetchAll()
        {
            // The subestate is taken from the connection configuration, so the servers returned
            // depend on the context, not on a parameter.
            int subestateId = SqlConnectionContext.DatabaseAccessConfiguration.SubestateId;

            GeneralCommandMetadata command = new GeneralCommandMetadata( "dbo.SDDMServerGetAll" );
            command.AddParameter( "@SubestateID", subestateId );

            return ExecuteAndReturnDataTable( command );
        }

        /// <summary>
        /// Get Sddm server based on name.
        /// </summary>
        /// <param name="name">
        /// Name of the server.
        /// </param>
        /// <returns>
        /// DataRow containing the server information.
        /// </returns>
        internal DataRow GetByName( string name )
        {
            GeneralCommandMetadata command = new GeneralCommandMetadata( "dbo.SDDMServerGetByName" );
            command.AddParameter( "@Name", name );
            return ExecuteAndReturnDataRow( command );
        }

        /// <summary>
        /// Get Sddm server based on the its endpoint address.
        /// </summary>
        /// <param name="endpointAddress">
        /// Address of the endpoint we are looking for
        /// </param>
        /// <returns>
        /// DataRow containing the server information.
        /// </returns>
        internal DataRow GetByEndpointAddress( string endpointAddress )
        {
            GeneralCommandMetadata command = new GeneralCommandMetadata( "dbo.SDDMServerGetByEndpointAddress" );
            // The endpoint address goes into the parameter named @MessageSystemAddress; the names
            // differ, but they carry the same value.
            command.AddParameter( "@MessageSystemAddress", endpointAddress );
            return ExecuteAndReturnDataRow( command );
        }

        /// <summary>
        /// Get Sddm server based on its identity tag.
        /// </summary>
        /// <param name="identityTag">
        /// IdentityTag of the server.
        /// </param>
        /// <returns>
        /// DataRow containing the server information.
        /// </returns>
        internal DataRow GetByIdentityTag( string identityTag )
        {
            GeneralCommandMetadata command = new GeneralCommandMetadata( "dbo.SDDMServerGetByIdentityTag" );
            command.AddParameter( "@IdentityTag", identityTag );
            return ExecuteAndReturnDataRow( command );
        }

        /// <summary>
        /// Set activity indicator value for the specified Sddm server.
        /// </summary>
        /// <param name="rmsAddress">
        /// Address of the Rms server.
        /// </param>
        /// <param name="activityIndicatorValue">
        /// Value of the activity indicator.
        /// </param>
        internal void SetActivityIndicatorValue( string rmsAddress, int activityIndicatorValue )
        {
            GeneralCommandMetadata command = new GeneralCommandMetadata( "dbo.SDDMServerActivityIndicatorValueSet" );
            command.AddParameter( "@RmsAddress", rmsAddress );
            command.AddParameter( "@ActivityIndicatorValue", activityIndicatorValue );
            // Run without a transaction, unlike the package expiry update.
            Execute( command );
        }

        /// <summary>
        /// Get activity indicator values for the specified Sddm servers.
        /// </summary>
        /// <param name="idList">
        /// Comma separated list of Sddm server identifiers.
        /// </param>
        /// <returns>
        /// Mapping of Sddm server identifiers to activity indicator
        /// values (result set has two fields: ID and ActivityIndicator).
        /// </returns>
        internal DataTable GetActivityIndicatorValues( string idList )
        {
            GeneralCommandMetadata command = new GeneralCommandMetadata( "dbo.SDDMServerActivityIndicatorValuesGet" );
            // The whole list goes as one string; parsing it into identifiers is left to the
            // procedure.
            command.AddParameter( "@IDList", idList );
            return ExecuteAndReturnDataTable( command );
        }

        /// <summary>
        /// Get all RMS server information; used for update hierarchy configuration.
        /// </summary>
        /// <returns>
        /// XML update hierarchy configuration.
        /// </returns>
        internal string GetUpdateHierarchyData()
        {
            GeneralCommandMetadata command = 
                new GeneralCommandMetadata( "dbo.SDDMUpdateHierarchyGet" ); 
            // Only the first column of the first row is read; if no row comes back, indexing the
            // returned row fails.
            return Utils.ObjToString( ExecuteAndReturnDataRow( command )[0] );
        }

        /// <summary>
        /// Get all RMS server information; used for subscription configuration.
        /// </summary>
        /// <returns>
        /// XML subscription configuration.
        /// </returns>
        internal string GetSubscriptionData()
        {
            GeneralCommandMetadata command = 
                new GeneralCommandMetadata( "dbo.SDDMSubscriptionDataGet" ); 
            // As with the hierarchy data, a missing row makes indexing fail rather than returning
            // an empty string.
            return Utils.ObjToString( ExecuteAndReturnDataRow( command )[0] );
        }

        /// <summary>
        /// Get all RMS server information; used for bootstrap configuration.
        /// </summary>
        /// <returns>
        /// XML bootstrap configuration.
        /// </returns>
        internal string GetBootstrapData()
        {
            GeneralCommandMetadata command = 
                new GeneralCommandMetadata( "dbo.SDDMBootstrapDataGet" ); 
            // The first column of the single returned row holds the configuration; extra columns
            // are ignored.
            return Utils.ObjToString( ExecuteAndReturnDataRow( command )[0] );
        }

        /// <summary>
        /// Get all RMS server information; used for configuration summary.
        /// </summary>
        /// <returns>
        /// Server data.
        /// </returns>
        internal string GetServerSummaryData()
        {
            // The summary is scoped to the configured subestate, like FetchAll.
            int subestateId = SqlConnectionContext.DatabaseAccessConfiguration.SubestateId;

            GeneralCommandMetadata command = new GeneralCommandMetadata( "dbo.SDDMServerSummaryDataGet" );
            command.AddParameter( "@SubestateID", subestateId );
            return Utils.ObjToString( ExecuteAndReturnDataRow( command )[0] );
        }

        /// <summary>
        /// Ensures every sddm server has a corresponding defaultness record.  If a server is already in the defaultness table, we do nothing to disturb the existing values but
        /// if we need to, we will add one.
        /// </summary>
        internal void EnsureAllServersHaveDefaults()
        {
            GeneralCommandMetadata command = new GeneralCommandMetadata( "dbo.SDDMEnsureAllServersHaveDefaults" );
            // The procedure has no parameters and changes only servers without defaults, so
            // calling it again leaves existing values alone.
            Execute( command );
        }        

        #endregion

    }
}

#endregion
