#region using directives

using System;
using System.Data;

using Evtenia.Management.Dali;
using Evtenia.Management.Sddma.Dali;
using Evtenia.Management.Utils;

#endregion

#region Public ServerEx

namespace Evtenia.Management.Data.Sddma.Dali
{
    /// <summary>
    /// Data transfer object for Server.
    /// </summary>
    public class ServerDto : UnitOfWorkObject, IServerDto
    {
        /// <summary>
        /// Type of the corresponding domain object.
        /// </summary>
        public override System.Type IDtoType
        {
            get
            {
                // The reported type is the interface, which the DAO layer uses to match this
                // object to IServerDto.
                return typeof( IServerDto );
            }
        }

        #region Construction / Destructors

        /// <summary>
        /// Create a new instance of <see cref="ServerDto"/>.
        /// </summary>
        public ServerDto()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Set the server name.  Should only be used by RMS agent.
        /// </summary>
        /// <param name="name"></param>
        internal void SetName( string name )
        {
            // Name has no public setter; this internal method is the only way to change it outside
            // a database read.
            this.name = name;
        }

        #endregion

        #region Properties

        /// <summary>
        /// User defined name of the Server.
        /// </summary>
        public string ExternalKey
        {
            get { return externalKey; }
            set { externalKey = value; }
        }

        /// <summary>
        /// EndpointId of the Server.
        /// </summary>
        public int EndpointId
        {
            get { return endpointId; }
            set { endpointId = value; }
        }

        /// <summary>
        /// Name of the Server reported by the Sddm server agent.
        /// </summary>
        public string Name
        {
            // Name is read-only to callers; it is filled from the database or through SetName.
            get { return name; }
        }

        /// <summary>
        /// IdenitityTag of the Server.
        /// </summary>
        public string IdentityTag
        {
            get { return identityTag; }
            set { identityTag = value; }
        }

        /// <summary>
        /// Time of the last update of the software/engine binaries.
        /// </summary>
        public DateTime LastBinaryUpdateDateTime
        {
            get { return lastBinaryUpdateDateTime; }
            set { lastBinaryUpdateDateTime = value; }
        }

        /// <summary>
        /// Time of the last update of the software data such as virus data, SAVI data, reporting IDE data and idldt data.
        /// </summary>
        public DateTime LastDataUpdateDateTime
        {
            get { return lastDataUpdateDateTime; }
            set { lastDataUpdateDateTime = value; }
        }

        /// <summary>
        /// Last time the status information was added to the StatusXml field.
        /// </summary>
        public DateTime LastStatusRefreshDateTime
        {
            get { return lastStatusRefreshDateTime; }
            set { lastStatusRefreshDateTime = value; }
        }

        /// <summary>
        /// True if the local version of the configuration matches the one reported by the RMS server.
        /// </summary>
        public int MatchesConfiguration
        {
            // Despite the description, this is an int, not a bool; the stored value is kept as
            // read.
            get { return matchesConfiguration; }
            set { matchesConfiguration = value; }
        }
        
        /// <summary>
        /// Name of the user who made the last change
        /// </summary>
        public string LastName
        {
            get { return lastName; }
            set { lastName = value; }
        }
        
        /// <summary>
        /// Software version of the RMS server.
        /// </summary>
        public string SoftwareVersion
        {
            get { return softwareVersion; }
            set { softwareVersion = value; }
        }
        
        /// <summary>
        /// Status of the RMS server.
        /// </summary>
        public string StatusXml
        {
            get { return statusXml; }
            set { statusXml = value; }
        }

        /// <summary>
        /// Migration data input.
        /// </summary>
        public string MigrationData
        {
            get { return this.migrationData; }
            set { this.migrationData = value; }
        }

        /// <summary>
        /// Migration report.
        /// NULL if no migration report is available.
        /// Empty string if a migration was completed successfully.
        /// Otherwise an error message.
        /// </summary>
        public string MigrationReport
        {
            // Null, empty and non-empty strings have distinct meanings here, so code that turns
            // null into empty changes the meaning.
            get { return this.migrationReport; }
            set { this.migrationReport = value; }
        }

        /// <summary>
        /// Status of the migration.
        /// </summary>
        public int MigrationStatus
        {
            get { return this.migrationStatus; }
            set { this.migrationStatus = value; }
        }

        /// <summary>
        /// Result of the migration.
        /// </summary>
        public int MigrationResult
        {
            get { return this.migrationResult; }
            set { this.migrationResult = value; }
        }
        #endregion

        #region Methods overriden from 'UnitOfWorkObject'

        /// <summary>
        /// Save new and modified server values to the specified data record.
        /// </summary>
        /// <param name="dr">
        /// Data record to write server information to.
        /// </param>
        /// <param name="nameMap">
        /// Column name mapping object. The value for each member is stored in
        /// the column specified in the dictionary's Value field.
        /// </param>
        /// <remarks>Read dr[nameMap.FindColumnName("m_name")] as dr["m_name"]</remarks>
        public override void SaveToDataRow( DataRow dr, IMemberToColumnMap nameMap )
        {
            // save base class members
            base.SaveToDataRow( dr, nameMap );

            // save our members
            dr[nameMap.FindColumnName( "externalKey" )] = externalKey;
            // The members are stored under their field names through nameMap; these names must
            // stay in line with the server data definition.
            dr[nameMap.FindColumnName( "endpointId" )] = endpointId;
            dr[nameMap.FindColumnName( "name" )] = name;
            dr[nameMap.FindColumnName( "identityTag" )] = identityTag;
            dr[nameMap.FindColumnName( "matchesConfiguration" )] = matchesConfiguration;
            dr[nameMap.FindColumnName( "lastStatusRefreshDateTime" )] = lastStatusRefreshDateTime;
            dr[nameMap.FindColumnName( "lastBinaryUpdateDateTime" )] = lastBinaryUpdateDateTime;
            dr[nameMap.FindColumnName( "lastDataUpdateDateTime" )] = lastDataUpdateDateTime;
            dr[nameMap.FindColumnName( "lastName" )] = lastName;
            dr[nameMap.FindColumnName( "softwareVersion" )] = softwareVersion;
            dr[nameMap.FindColumnName( "statusXml" )] = statusXml;
            dr[nameMap.FindColumnName( "migrationData" )] = migrationData;
            dr[nameMap.FindColumnName( "migrationReport" )] = migrationReport;
            dr[nameMap.FindColumnName( "migrationStatus" )] = migrationStatus;
            // Save and read handle the same fifteen members; a new property must be added to both
            // and to Equals.
            dr[nameMap.FindColumnName( "migrationResult" )] = migrationResult;
        }

        /// <summary>
        /// Read server values from the specified data record.
        /// </summary>
        /// <param name="dr">
        /// Data record to read server information from.
        /// </param>
        /// <param name="nameMap">
        /// Column name mapping object. The value for each member is stored in
        /// the column specified in the dictionary's Value field.
        /// </param>
        /// <remarks>Read dr[nameMap.FindColumnName("m_name")] as dr["m_name"]</remarks>
        public override void ReadFromDataRow( System.Data.DataRow dr, IMemberToColumnMap nameMap )
        {
            // read base members
            base.ReadFromDataRow( dr, nameMap );

            // read our members
            externalKey = Utils.ObjToString( dr[nameMap.FindColumnName( "externalKey" )] );
            endpointId = Utils.ObjToInt( dr[nameMap.FindColumnName( "endpointId" )] );
            // Name is set here on every read, the other path besides SetName.
            name = Utils.ObjToString( dr[nameMap.FindColumnName( "name" )] );
            identityTag = Utils.ObjToString( dr[nameMap.FindColumnName( "identityTag" )] );
            matchesConfiguration = Utils.ObjToInt(dr[nameMap.FindColumnName( "matchesConfiguration" )] );
            lastStatusRefreshDateTime = Utils.ObjToDateTime( dr[nameMap.FindColumnName( "lastStatusRefreshDateTime" )] );
            lastBinaryUpdateDateTime = Utils.ObjToDateTime( dr[nameMap.FindColumnName( "lastBinaryUpdateDateTime" )] );
            lastDataUpdateDateTime = Utils.ObjToDateTime( dr[nameMap.FindColumnName( "lastDataUpdateDateTime" )] );
            lastName = Utils.ObjToString( dr[nameMap.FindColumnName( "lastName" )] );
            softwareVersion = Utils.ObjToString( dr[nameMap.FindColumnName( "softwareVersion" )] );
            statusXml = Utils.ObjToString( dr[nameMap.FindColumnName( "statusXml" )] );
            migrationData = Utils.ObjToString( dr[nameMap.FindColumnName( "migrationData" )] );
            // ObjToString may turn a DBNull report into a non-null string, which would hide the
            // documented null meaning.
            migrationReport = Utils.ObjToString( dr[nameMap.FindColumnName( "migrationReport" )] );
            migrationStatus = Utils.ObjToInt( dr[nameMap.FindColumnName( "migrationStatus" )] );
            migrationResult = Utils.ObjToInt( dr[nameMap.FindColumnName( "migrationResult" )] );
        }

        /// <summary>
        /// Compares this instance of <see cref="ServerDto"/> to another for equality.
        /// </summary>
        /// <param name="obj">
        /// Other instance to compare to.
        /// </param>
        /// <returns>
        /// True if both instances of <see cref="ServerDto"/> contain identical property values; otherwise false.
        /// </returns>
        public override bool Equals( object obj )
        {
            if ( obj == null )
                return false;

            ServerDto s = obj as ServerDto;

            // The cast to object forces a reference null check; an object of another type returns
            // false.
            if ( ( object )s == null )
                return false;

            // Equality compares all fifteen fields, including time stamps and status XML, so any
            // refresh makes two instances unequal.
            return
                ( s.externalKey == this.externalKey ) &&
                ( s.EndpointId == this.EndpointId ) &&
                ( s.Name == this.Name ) &&
                ( s.IdentityTag == this.IdentityTag ) &&
                ( s.MatchesConfiguration == this.MatchesConfiguration ) &&
                ( s.LastStatusRefreshDateTime == this.LastStatusRefreshDateTime ) &&
                ( s.LastBinaryUpdateDateTime == this.LastBinaryUpdateDateTime ) &&
                ( s.LastDataUpdateDateTime == this.LastDataUpdateDateTime ) &&
                ( s.LastName == this.LastName ) &&
                ( s.SoftwareVersion == this.SoftwareVersion) &&
                ( s.StatusXml == this.StatusXml ) &&
                ( s.MigrationData == this.MigrationData ) &&
                ( s.MigrationReport == this.MigrationReport ) &&
                ( s.MigrationStatus == this.MigrationStatus ) &&
                ( s.MigrationResult == this.MigrationResult );
        }

        /// <summary>
        /// Calculates the Hash Code of this <see cref="ServerDto" /> instance.
        /// </summary>
        /// <returns>
        /// The Hash Code.
        /// </returns>
        public override int GetHashCode()
        {
            // ExternalKey, Name and StatusXml are left out of the hash; that is consistent with
            // Equals, since equal objects still hash the same. A null string member among those
            // used here hashes as zero.
            return this.EndpointId.GetHashCode() ^
                ( this.IdentityTag == null ? 0 : this.IdentityTag.GetHashCode() ) ^
                this.MatchesConfiguration.GetHashCode() ^
                this.LastStatusRefreshDateTime.GetHashCode() ^
                this.LastBinaryUpdateDateTime.GetHashCode() ^
                this.LastDataUpdateDateTime.GetHashCode() ^
                ( this.LastName == null ? 0 : this.LastName.GetHashCode() ) ^
                ( this.SoftwareVersion == null ? 0 : this.SoftwareVersion.GetHashCode() ) ^
                ( this.MigrationData == null ? 0 : this.MigrationData.GetHashCode() ) ^
                ( this.MigrationReport == null ? 0 : this.MigrationReport.GetHashCode() ) ^
                this.MigrationStatus.GetHashCode() ^
                this.MigrationResult.GetHashCode();
        }

        #endregion

        #region Private Members

         /// <summary>
        /// Server ExternalKey.
        /// </summary>
        private string externalKey = string.Empty;

        /// <summary>
        /// Database identifier of the Server.
        /// </summary>
        private int endpointId;

        /// <summary>
        /// Server name.
        /// </summary>
        private string name = string.Empty;

        /// <summary>
        /// Server identity tag.
        /// </summary>
        private string identityTag = string.Empty;

        /// <summary>
        /// True if the local version of the configuration matches the one reported by the RMS server.
        /// </summary>
        private int matchesConfiguration;

        /// <summary>
        /// Last time the status information was added to the StatusXml field.
        /// </summary>
        private DateTime lastStatusRefreshDateTime = Evtenia.Management.Utils.DefaultValues.DbDateTime;

        /// <summary>
        /// Time of the last update of the software/engine binaries.
        /// </summary>
        private DateTime lastBinaryUpdateDateTime = Evtenia.Management.Utils.DefaultValues.DbDateTime;
        
        /// <summary>
        /// Time of the last update of the software data such as virus data, SAVI data, reporting IDE data and idldt data.
        /// </summary>
        private DateTime lastDataUpdateDateTime = Evtenia.Management.Utils.DefaultValues.DbDateTime;

        /// <summary>
        /// Name of the user who made the last change
        /// </summary>
        private string lastName = string.Empty;

        /// <summary>
        /// Software version of the RMS server.
        /// </summary>
        private string softwareVersion = string.Empty;

        /// <summary>
        /// Status of the RMS server.
        /// </summary>
        private string statusXml = string.Empty;

        /// <summary>
        /// Migration data input.
        /// </summary>
        private string migrationData = string.Empty;

        /// <summary>
        /// Migration report.
        /// NULL if no migration report is available.
        /// Empty string if a migration was completed successfully.
        /// Otherwise an error message.
        /// </summary>
        private string migrationReport = string.Empty;

        /// <summary>
        /// Status of the migration.
        /// </summary>
        private int migrationStatus;

        /// <summary>
        /// Result of the migration.
        /// </summary>
        private int migrationResult;
        #endregion
    }
}

#endregion
