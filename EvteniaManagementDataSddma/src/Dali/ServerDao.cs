#region Using directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;

using Evtenia.Management.Dali;
using Evtenia.Management.Sddma.Dali;


#endregion

#region Public ServerDao

namespace Evtenia.Management.Data.Sddma.Dali
{
    /// <summary>
    /// Data Access Object for the Server.
    /// </summary>
    public class ServerDao : TDaoEx<IServerDto, ServerDto, SddmServerSql, SddmServerDataDefinition>, IServerDao
    {
        #region Construction

        /// <summary>
        /// Create a new instance of <see cref="ServerDao"/>.
        /// </summary>
        /// <param name="scc">
        /// Database access context.
        /// </param>
        internal ServerDao( ISqlConnectionContext scc ) : base( scc ) {}

        #endregion

        #region IServerDaoMembers

        /// <summary>
        /// Calls the stored procedure to return all Sddm Servers.
        /// </summary>
        /// <returns>
        /// Read only collections of Sddm Servers.
        /// </returns>
        public ReadOnlyCollection<IServerDto> FetchAll()
        {
            SddmServerSql sddmServerSql = new SddmServerSql();
            sddmServerSql.SqlConnectionContext = this.SqlContext;

            DataTable table = sddmServerSql.FetchAll();

            // An empty result gives an empty read-only collection, not null.
            return ObjectListFromTable( table ).AsReadOnly();
        }

        /// <summary>
        /// Calls the stored procedure to return the Sddm Server according to the given name
        /// </summary>
        /// <param name="name">
        /// Name of the Sddm server.
        /// </param>
        /// <returns>
        /// Server matching the criteria or null if not found.
        /// </returns>
        public IServerDto GetByName( string name )
        {
            SddmServerSql sddmServerSql = new SddmServerSql();
            sddmServerSql.SqlConnectionContext = this.SqlContext;

            DataRow row = sddmServerSql.GetByName( name );

            return ObjectFromDataRow( row );
        }

        /// <summary>
        /// Calls the stored procedure to return the Sddm Server according to the given endpoint address
        /// </summary>
        /// <param name="endpointAddress">
        /// Endpoint address of the Sddm server.
        /// </param>
        /// <returns>
        /// Server matching the criteria or null if not found.
        /// </returns>
        public IServerDto GetByEndpointAddress( string endpointAddress )
        {
            SddmServerSql sddmServerSql = new SddmServerSql();
            sddmServerSql.SqlConnectionContext = this.SqlContext;

            DataRow row = sddmServerSql.GetByEndpointAddress( endpointAddress );

            return ObjectFromDataRow( row );
        }

        /// <summary>
        /// Calls the stored procedure to return the RMS Server according to the given message system identity tag
        /// </summary>
        /// <param name="identityTag">
        /// IdentityTag of the RMS server.
        /// </param>
        /// <returns>
        /// Server matching the criteria or null if not found.
        /// </returns>
        public IServerDto GetByIdentityTag( string identityTag )
        {
            SddmServerSql sddmServerSql = new SddmServerSql();
            sddmServerSql.SqlConnectionContext = this.SqlContext;

            DataRow row = sddmServerSql.GetByIdentityTag( identityTag );

            // Null is returned when no server matches the identity tag.
            return ObjectFromDataRow( row );
        }

        /// <summary>
        /// Calls the stored procedure to set activity indicator value for the specified Sddm server.
        /// </summary>
        /// <param name="rmsAddress">
        /// Address of the Rms server.
        /// </param>
        /// <param name="activityIndicatorValue">
        /// Value of activity indicator.
        /// </param>
        public void SetActivityIndicatorValue( string rmsAddress, int activityIndicatorValue )
        {
            SddmServerSql sddmServerSql = new SddmServerSql();
            sddmServerSql.SqlConnectionContext = this.SqlContext;
            // The server is chosen by address, not by identifier, and the procedure is run without
            // a transaction.
            sddmServerSql.SetActivityIndicatorValue( rmsAddress, activityIndicatorValue );
        }

        /// <summary>
        /// Calls the stored procedure to return the activity indicator values for the specified Sddm servers.
        /// </summary>
        /// <param name="idList">
        /// List of Sddm server unique identifiers.
        /// </param>
        /// <returns>
        /// Mapping of a Sddm server identifier to its activity indicator value.
        /// </returns>
        public Dictionary<int, int> GetActivityIndicatorValues( IList<int> idList )
        {
            SddmServerSql sddmServerSql = new SddmServerSql();
            sddmServerSql.SqlConnectionContext = this.SqlContext;

            // get activity indicator values for the identifiers in the idList
            DataTable table = sddmServerSql.GetActivityIndicatorValues( Utils.IdList2CommaSeparatedList( idList ) );

            Dictionary<int, int> idToActivityIndicatorValueMap = new Dictionary<int, int>();

            // build the dictionary
            foreach ( DataRow row in table.Rows )
            {
                // Add throws on a duplicate key, so the procedure must return each ID once;
                // identifiers with no row are absent from the map, not zero.
                idToActivityIndicatorValueMap.Add( Utils.ObjToInt( row["ID"] ), Utils.ObjToInt( row["ActivityIndicator"] ) );
            }

            return idToActivityIndicatorValueMap;
        }

        /// <summary>
        /// Get all RMS software subscription information; used for update hierarchy configuration.
        /// </summary>
        /// <returns>
        /// XML update hierarchy configuration.
        /// </returns>
        public string GetUpdateHierarchyData()
        {
            SddmServerSql sddmServerSql = new SddmServerSql();
            sddmServerSql.SqlConnectionContext = this.SqlContext;
            // The configuration comes back as one string from the first column of the first row.
            return sddmServerSql.GetUpdateHierarchyData();
        }

        /// <summary>
        /// Get all RMS software subscription information; used for subscription configuration
        /// </summary>
        /// <returns>
        /// XML subscription configuration.
        /// </returns>
        public string GetSubscriptionData()
        {
            SddmServerSql sddmServerSql = new SddmServerSql();
            sddmServerSql.SqlConnectionContext = this.SqlContext;
            return sddmServerSql.GetSubscriptionData();
        }

        /// <summary>
        /// Get all RMS software subscription information; used for bootstrap configuration.
        /// </summary>
        /// <returns>
        /// XML bootstrap configuration.
        /// </returns>
        public string GetBootstrapData()
        {
            SddmServerSql sddmServerSql = new SddmServerSql();
            sddmServerSql.SqlConnectionContext = this.SqlContext;
            return sddmServerSql.GetBootstrapData();
        }

        /// <summary>
        /// Get all SDDM server data; used for configuration summary
        /// </summary>
        /// <returns>
        /// Server data.
        /// </returns>
        public string GetServerSummaryData()
        {
            SddmServerSql sddmServerSql = new SddmServerSql();
            sddmServerSql.SqlConnectionContext = this.SqlContext;
            return sddmServerSql.GetServerSummaryData();
        }

        /// <summary>
        /// Ensures every sddm server has a corresponding defaultness record.  If a server is already in the defaultness table, we do nothing to disturb the existing values but
        /// if we need to, we will add one.
        /// </summary>
        public void EnsureAllServersHaveDefaults()
        {
            SddmServerSql sddmServerSql = new SddmServerSql();
            sddmServerSql.SqlConnectionContext = this.SqlContext;
            // Existing default records are left as they are; only missing ones are added by the
            // procedure.
            sddmServerSql.EnsureAllServersHaveDefaults();
        }               
        #endregion

    }
}

#endregion
