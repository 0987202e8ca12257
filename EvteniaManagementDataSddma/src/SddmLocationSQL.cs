#region Using directives

using System.Data;
using System.Data.SqlClient;

using Evtenia.Management.Dali;
using Evtenia.Management.Sddma;

#endregion

#region Public SddmLocationSql

namespace Evtenia.Management.Data.Sddma
{
    /// <summary>
    /// Dao layer worker for SDDM Location.
    /// </summary>
    public sealed class SddmLocationSql : CrudPersister
    {
        /// <summary>
        /// Creates a new instance of <see cref="SddmLocationSql"/>.
        /// </summary>
        public SddmLocationSql() { }

        #region Public Methods

        /// <summary>
        /// Fetch all SDDM Locations from database.
        /// </summary>
        /// <returns>A DataTable containing the Locations fetched from the database.</returns>
        internal DataTable FetchAll()
        {
            // The procedure takes no parameters, so every location is returned.
            GeneralCommandMetadata command = new GeneralCommandMetadata( "dbo.SDDMLocationListDataGetAll" );
            return ExecuteAndReturnDataTable( command );
        }

        /// <summary>
        /// Gets an SDDM Location from the database based on address.
        /// </summary>
        /// <param name="address"></param>
        /// <returns>A DataRow containing the Location fetched from the database.</returns>
        internal DataRow GetByAddress( string address )
        {
            GeneralCommandMetadata command =
                new GeneralCommandMetadata( "dbo.SDDMLocationGetByAddress" );
            // The address is sent as a parameter, not built into the SQL text.
            command.AddParameter( "@Address", address );
            // The returned row is null when nothing matches, which LocationDao passes on as a null
            // location.
            return ExecuteAndReturnDataRow( command );
       }

        /// <summary>
        /// Gets SDDM Location objects based on ownership.
        /// </summary>
        /// <param name="ownedByAPublisher"></param>
        /// <returns>A DataTable containing the locations matching the criteria.</returns>
        internal DataTable GetByOwnership( bool ownedByAPublisher, bool includeLocal )
        {
            GeneralCommandMetadata command =
                new GeneralCommandMetadata( "dbo.SDDMLocationGetByOwnership" );
            // Booleans are sent as 1 or 0 integers for the procedure's flag parameters.
            command.AddParameter( "@Owned", ownedByAPublisher ? 1 : 0 );
            command.AddParameter( "@IncludeLocal", includeLocal ? 1 : 0 );
            return ExecuteAndReturnDataTable( command );
        }

        /// <summary>
        /// Gets SDDM Location objects based on publisher identity tag.
        /// </summary>
        /// <param name="publisherIdentityTag"></param>
        /// <returns>A DataTable containing the locations matching the criteria.</returns>
        internal DataTable GetByPublisherIdentityTag( string publisherIdentityTag )
        {
            GeneralCommandMetadata command =
                new GeneralCommandMetadata( "dbo.SDDMLocationGetByPublisherIdentityTag" );
            // The tag is sent as a parameter; the procedure decides how an empty or unknown tag is
            // matched.
            command.AddParameter( "@PublisherIdentityTag", publisherIdentityTag );
            return ExecuteAndReturnDataTable( command );
        }

        #endregion
    }
}

#endregion
