#region Using directives

using System;
using System.Diagnostics.CodeAnalysis;
using Evtenia.Management.Dali;
using Evtenia.Management.Sddma.Dali;
using Evtenia.Management.Utils;

#endregion

#region Public SddmPackageDto

namespace Evtenia.Management.Data.Sddma.Dali
{
    /// <summary>
    /// Data transfer object for SddmPackage.
    /// </summary>
    public class SddmPackageDto : UnitOfWorkObject, ISddmPackageDto
    {
        // references the type info of the corresponding domain object
        /// <summary>
        /// Type of the corresponding domain object.
        /// </summary>
        public override System.Type IDtoType
        {
            get
            {
                // The reported type is the interface, which the DAO layer uses to match this
                // object to ISddmPackageDto.
                return typeof( ISddmPackageDto );
            }
        }

        #region Construction / Destructors

        /// <summary>
        /// Create a new instance of <see cref="SddmPackageDto"/>.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1805:DoNotInitializeUnnecessarily")]
        public SddmPackageDto()
        {
        }

        #endregion


        #region Properties

        /// <summary>
        /// Database identifier of the Computer
        /// </summary>
        public int ComputerId
        {
            get { return m_computerId; }
            set { m_computerId = value; }
        }

        /// <summary>
        /// Version of SED that this package corresponds to
        /// </summary>
        public string EngineVersion
        {
            get { return m_engineVersion; }
            set { m_engineVersion = value; }
        }

        /// <summary>
        /// Checksum of IDE file
        /// </summary>
        public string IdeChecksum
        {
            get { return m_ideChecksum; }
            set { m_ideChecksum = value; }
        }

        /// <summary>
        /// When the notification was sent
        /// </summary>
        public System.DateTime NotificationTime
        {
            get { return m_notificationTime; }
            set { m_notificationTime = value; }
        }

        /// <summary>
        /// Product the package corresponds to
        /// </summary>
        public string ProductId
        {
            get { return m_productId; }
            set { m_productId = value; }
        }

        /// <summary>
        /// Version of SAV that this package corresponds to
        /// </summary>
        public string SavVersion
        {
            get { return m_savVersion; }
            set { m_savVersion = value; }
        }

        /// <summary>
        /// Version of virus data that this package corresponds to
        /// </summary>
        public string VirusDataVersion
        {
            get { return m_virusDataVersion; }
            set { m_virusDataVersion = value; }
        }

        #endregion

        #region Overriden from 'UnitOfWorkObject'


        /// <summary>
        /// Save new and modified by data to the database
        /// </summary>
        /// <param name="dr">
        /// The DataRow to save SDDM package information to.
        /// </param>
        /// <param name="nameMap">
        /// Column name mapping object.
        /// </param>
        /// <remarks>Read dr[nameMap.FindColumnName("m_name")] as dr["m_name"]</remarks>
        public override void SaveToDataRow( System.Data.DataRow dr, IMemberToColumnMap nameMap )
        {
            // save base class members
            base.SaveToDataRow( dr, nameMap );

            // save our members
            dr[nameMap.FindColumnName( "m_computerId" )] = m_computerId;
            // The members are stored under their field names through nameMap; these names must
            // stay in line with the package data definition.
            dr[nameMap.FindColumnName( "m_engineVersion" )] = m_engineVersion;
            dr[nameMap.FindColumnName( "m_ideChecksum" )] = m_ideChecksum;
            dr[nameMap.FindColumnName( "m_notificationTime" )] = m_notificationTime;
            dr[nameMap.FindColumnName( "m_productId" )] = m_productId;
            dr[nameMap.FindColumnName( "m_savVersion" )] = m_savVersion;
            // Save and read handle the same seven members; a new property must be added to both,
            // to Equals and to GetHashCode.
            dr[nameMap.FindColumnName( "m_virusDataVersion" )] = m_virusDataVersion;
        }

        /// <summary>
        /// Read package values from a data row.
        /// </summary>
        /// <param name="dr">
        /// Data row to read information from.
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
            m_computerId = Utils.ObjToInt( dr[nameMap.FindColumnName( "m_computerId" )] );
            // Read converts each column, so a DBNull value becomes a plain value rather than
            // leaving the previous member value in place.
            m_engineVersion = Utils.ObjToString( dr[nameMap.FindColumnName( "m_engineVersion" )] );
            m_ideChecksum = Utils.ObjToString( dr[nameMap.FindColumnName( "m_ideChecksum" )] );
            // NotificationTime is the value SetSddmPackagesExpire compares against expiryTime.
            m_notificationTime = Utils.ObjToDateTime( dr[nameMap.FindColumnName( "m_notificationTime" )] );
            m_productId = Utils.ObjToString( dr[nameMap.FindColumnName( "m_productId" )] );
            m_savVersion = Utils.ObjToString( dr[nameMap.FindColumnName( "m_savVersion" )] );
            m_virusDataVersion = Utils.ObjToString( dr[nameMap.FindColumnName( "m_virusDataVersion" )] );
        }

        /// <summary>
        /// Compares this instance of <see cref="SddmPackageDto"/> to another for equality.
        /// </summary>
        /// <param name="obj">
        /// Other instance to compare to.
        /// </param>
        /// <returns>
        /// True if both instances of <see cref="SddmPackageDto"/> contain identical property values; otherwise false.
        /// </returns>
        public override bool Equals( object obj )
        {
            if ( obj == null )
                return false;

            SddmPackageDto v = obj as SddmPackageDto;

            // The cast to object forces a reference null check; an object of another type returns
            // false.
            if ( ( object )v == null )
                return false;

            // Equality covers all seven properties, including NotificationTime, so the same
            // package with a later notification is not equal.
            return
                ( v.ComputerId == this.ComputerId ) &&
                ( v.EngineVersion == this.EngineVersion ) &&
                ( v.IdeChecksum == this.IdeChecksum ) && 
                ( v.NotificationTime == this.NotificationTime ) && 
                ( v.ProductId == this.ProductId ) && 
                ( v.SavVersion == this.SavVersion ) && 
                ( v.VirusDataVersion == this.VirusDataVersion );
        }

        /// <summary>
        /// Calculates the Hash Code of this <see cref="SddmPackageDto" /> instance.
        /// </summary>
        /// <returns>The Hash Code.</returns>
        public override int GetHashCode()
        {
            // The string properties start as empty strings but are settable, so a null assigned to
            // any of them makes GetHashCode throw.
            return
                this.ComputerId.GetHashCode() ^
                this.EngineVersion.GetHashCode() ^
                this.IdeChecksum.GetHashCode() ^
                this.NotificationTime.GetHashCode() ^
                this.ProductId.GetHashCode() ^
                this.SavVersion.GetHashCode() ^
                this.VirusDataVersion.GetHashCode();
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Database identifier of the Computer
        /// </summary>
        private int m_computerId = 0;

        /// <summary>
        /// Version of SED that this package corresponds to
        /// </summary>
        private string m_engineVersion = "";

        /// <summary>
        /// Checksum of IDE file
        /// </summary>
        private string m_ideChecksum = "";

        /// <summary>
        /// When the notification was sent
        /// </summary>
        private DateTime m_notificationTime = Evtenia.Management.Utils.DefaultValues.DbDateTime;

        /// <summary>
        /// Product the package corresponds to
        /// </summary>
        private string m_productId = "";

        /// <summary>
        /// Version of SAV that this package corresponds to
        /// </summary>
        private string m_savVersion = "";

        /// <summary>
        /// Version of virus data that this package corresponds to
        /// </summary>
        private string m_virusDataVersion = "";

        #endregion
    }
}

#endregion
