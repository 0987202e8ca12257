#region Using directives

using System;
using System.Data;

using Evtenia.Management.Dali;
using Evtenia.Management.Sddma.Dali;

#endregion

#region Public LocationEx

namespace Evtenia.Management.Data.Sddma.Dali
{
    /// <summary>
    /// Data transfer object for Location.
    /// </summary>
    public class LocationDto : UnitOfWorkObject, ILocationDto
    {
        // references the type info of the corresponding domain object
        /// <summary>
        /// Type of the corresponding domain object.
        /// </summary>
        public override System.Type IDtoType
        {
            get
            {
                // The reported type is the interface, not this concrete class, so mapping and
                // lookup work on ILocationDto.
                return typeof( ILocationDto );
            }
        }

        #region Construction / Destructors

        /// <summary>
        /// Create a new instance of <see cref="LocationDto"/>.
        /// </summary>
        public LocationDto()
        {}

        #endregion

        #region Properties

        /// <summary>
        /// Host name or IP address of the Location.
        /// </summary>
        public string Address
        {
            get { return m_address; }
            set { m_address = value; }
        }

        /// <summary>
        /// User description of the Location.
        /// </summary>
        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        /// <summary>
        /// The Locations name.
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// Protocol to be used for downloading software.
        /// </summary>
        public int Protocol
        {
            get { return m_protocol; }
            set { m_protocol = value; }
        }

        /// <summary>
        /// PID for the publisher of this location.
        /// For DIstributable Location only.
        /// </summary>
        public string PublisherIdentityTag
        {
            get { return m_publisherIdentityTag; }
            set { m_publisherIdentityTag = value; }
        }

        /// <summary>
        /// Type of the Location.
        /// (Evtenia/UNC/Http/ftp).
        /// </summary>
        public int Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        #endregion

        #region Overriden from 'UnitOfWorkObject'


        /// <summary>
        /// Save new and modified by data to the database
        /// </summary>
        /// <param name="dr">
        /// The DataRow to save location information to.
        /// </param>
        /// <param name="nameMap">
        /// Column name mapping object.
        /// </param>
        /// <remarks>Read dr[nameMap.FindColumnName("m_name")] as dr["m_name"]</remarks>
        public override void SaveToDataRow( DataRow dr, IMemberToColumnMap nameMap )
        {
            // save base class members
            base.SaveToDataRow( dr, nameMap );

            // save our members
            dr[nameMap.FindColumnName( "m_address" )] = m_address;
            // Each member name is mapped to its column through nameMap; a member name missing from
            // the map breaks both save and read, so keep these names matching the data definition.
            dr[nameMap.FindColumnName( "m_description" )] = m_description;
            dr[nameMap.FindColumnName( "m_name" )] = m_name;
            dr[nameMap.FindColumnName( "m_type" )] = m_type;
            dr[nameMap.FindColumnName( "m_protocol" )] = m_protocol;
            // Save and read must cover the same six members; adding a property means adding it to
            // both, to Equals and to GetHashCode.
            dr[nameMap.FindColumnName( "m_publisherIdentityTag" )] = m_publisherIdentityTag;
        }

        /// <summary>
        /// Read location values from the specified data record.
        /// </summary>
        /// <param name="dr">
        /// Data record to read location information from.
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
            m_address = Utils.ObjToString( dr[nameMap.FindColumnName( "m_address" )] );
            // ObjToString and ObjToInt turn database values, including DBNull, into plain values,
            // so the members are set on every read.
            m_description = Utils.ObjToString( dr[nameMap.FindColumnName( "m_description" )] );
            m_name = Utils.ObjToString( dr[nameMap.FindColumnName( "m_name" )] );
            m_type = Utils.ObjToInt( dr[nameMap.FindColumnName( "m_type" )] );
            m_protocol = Utils.ObjToInt( dr[nameMap.FindColumnName( "m_protocol" )] );
            m_publisherIdentityTag = Utils.ObjToString( dr[nameMap.FindColumnName( "m_publisherIdentityTag" )] );
        }

        /// <summary>
        /// Compares this instance of <see cref="LocationDto"/> to another for equality.
        /// </summary>
        /// <param name="obj">
        /// Other instance to compare to.
        /// </param>
        /// <returns>
        /// True if both instances of <see cref="LocationDto"/> contain identical property values; otherwise false.
        /// </returns>
        public override bool Equals( object obj )
        {
            if ( obj == null )
                return false;

            LocationDto l = obj as LocationDto;

            // The cast to object forces a reference null check; any "as" failure, such as a
            // different type, returns false.
            if ( ( object )l == null )
                return false;

            // Equality compares every property value, not the database identity, so two rows with
            // identical content compare equal.
            return
                ( l.Address == this.Address ) &&
                ( l.Description == this.Description ) &&
                ( l.Name == this.Name ) &&
                ( l.Protocol == this.Protocol ) &&
                ( l.Type == this.Type ) &&
                ( l.PublisherIdentityTag == this.PublisherIdentityTag );
        }

        /// <summary>
        /// Calculates the Hash Code of this <see cref="LocationDto" /> instance.
        /// </summary>
        /// <returns>
        /// The Hash Code.
        /// </returns>
        public override int GetHashCode()
        {
            // A null string property among Address, Description, Name or PublisherIdentityTag
            // contributes zero to the hash code.
            return ( this.Address == null ? 0 : this.Address.GetHashCode() ) ^
                ( this.Description == null ? 0 : this.Description.GetHashCode() ) ^
                ( this.Name == null ? 0 : this.Name.GetHashCode() ) ^
                this.Protocol.GetHashCode() ^
                this.Type.GetHashCode() ^
                ( this.PublisherIdentityTag == null ? 0 : this.PublisherIdentityTag.GetHashCode() );
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Host name or IP address of the Location.
        /// </summary>
        private string m_address;

        /// <summary>
        /// User description of the Location.
        /// </summary>
        private string m_description;

        /// <summary>
        /// The Locations name.
        /// </summary>
        private string m_name;

        /// <summary>
        /// Protocol to be used for downloading software.
        /// </summary>
        private int m_protocol;

        /// <summary>
        /// Type of the Location.
        /// (Evtenia/UNC/Http/ftp).
        /// </summary>
        private int m_type;

        /// <summary>
        /// PID for the publisher of this location.
        /// For DIstributable Location only.
        /// </summary>
        private string m_publisherIdentityTag;
        #endregion
    }
}

#endregion
