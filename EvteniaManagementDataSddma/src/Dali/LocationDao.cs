#region Using directives

using System;
using System.Collections.ObjectModel;
using System.Data;

using Evtenia.Management.Dali;
using Evtenia.Management.Sddma.Dali;

#endregion

#region Public LocationDao

namespace Evtenia.Management.Data.Sddma.Dali
{
    /// <summary>
    /// Data Access Object for the Location.
    /// </summary>
    public class LocationDao :
        TDaoEx<ILocationDto, LocationDto, SddmLocationSql, SddmLocationDataDefinition>,
        ILocationDao
    {
        #region Construction

        /// <summary>
        /// Create a new instance of <see cref="LocationDao"/>.
        /// </summary>
        /// <param name="scc">
        /// Database access context.
        /// </param>
        internal LocationDao( ISqlConnectionContext scc ) : base( scc ) {}

        #endregion

        #region ILocationDaoMembers

        /// <summary>
        /// Get Location objects based on publisher identity tag.
        /// </summary>
        /// <returns>
        /// Locations that match the criteria; an empty ReadOnlyCollection if nothing matches.
        /// </returns>
        public ReadOnlyCollection<ILocationDto> GetByPublisherIdentityTag( string publisherIdentityTag )
        {
            // A new SQL worker is made per call and given this DAO's context, so the query runs on
            // the same connection context as the DAO.
            SddmLocationSql sddmLocationSql = new SddmLocationSql();
            sddmLocationSql.SqlConnectionContext = this.SqlContext;

            // create the table
            DataTable table = sddmLocationSql.GetByPublisherIdentityTag( publisherIdentityTag );

            // An empty table gives an empty read-only collection, not null.
            return ObjectListFromTable( table ).AsReadOnly();
        }


        /// <summary>
        /// Get Location objects based on ownership.
        /// </summary>
        /// <returns>
        /// Locations that match the criteria; an empty ReadOnlyCollection if nothing matches.
        /// </returns>
        public ReadOnlyCollection<ILocationDto> GetByOwnership( bool ownedByAPublisher, bool includeLocal )
        {
            SddmLocationSql sddmLocationSql = new SddmLocationSql();
            sddmLocationSql.SqlConnectionContext = this.SqlContext;

            // create the table
            DataTable table = sddmLocationSql.GetByOwnership( ownedByAPublisher, includeLocal );

            // includeLocal and ownedByAPublisher are passed on as 1 or 0 flags to the stored
            // procedure, which decides the filtering.
            return ObjectListFromTable( table ).AsReadOnly();
        }

        /// <summary>
        /// Get Location object base on address.
        /// </summary>
        /// <param name="address"></param>
        /// <returns>
        /// The location that matches the criteria; null if nothing found.
        /// </returns>
        public ILocationDto GetByAddress( string address )
        {
            SddmLocationSql sddmLocationSql = new SddmLocationSql();
            sddmLocationSql.SqlConnectionContext = this.SqlContext;

            DataRow row = sddmLocationSql.GetByAddress( address );

            // Null is returned when no row matches the address.
            return ObjectFromDataRow( row );
        }

        /// <summary>
        /// Get all the location objects.
        /// </summary>
        /// <returns>
        /// Read only collection of locations.
        /// </returns>
        public ReadOnlyCollection<ILocationDto> FetchAll()
        {
            SddmLocationSql sddmLocationSql = new SddmLocationSql();
            sddmLocationSql.SqlConnectionContext = this.SqlContext;

            DataTable table = sddmLocationSql.FetchAll();

            // The collection is read-only; callers cannot add or remove locations through it.
            return ObjectListFromTable( table ).AsReadOnly();
        }

        #endregion
    }
}

#endregion
