using System;
using System.Data;

namespace Evtenia.Management.Data
{
    /// <summary>
    /// Base class for all UnitOfWorkObject objects
    /// </summary>
    public abstract class UnitOfWorkObject : Dto, IUnitOfWorkObject
    {
        #region Constructors

        /// <summary>
        /// Constructor for class.
        /// </summary>
        /// <remarks>
        /// The constructor is <c>protected</c> to prevent
        /// explicit creation of an object of this type.
        /// </remarks>
        protected UnitOfWorkObject()
        {
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Interface type the object is cached under, matching the dao's DtoInterfaceType.
        /// </summary>
        public abstract Type IDtoType
        {
            get;
        }

        /// <summary>
        /// Public so persistence code can assign the key produced by an insert.
        /// </summary>
        public void SetId(int value)
        {
            m_id = value;
        }

        /// <summary>
        /// Method must be called when all the DTOs have successfully completed their
        /// database operations. The DTO will then be brought back to a 
        /// synchronised/unmodified state
        /// </summary>
        public void NotifySynchronised()
        {
            //Synchronised time
            ModifiedFlag = false;

            // Clear the internal deleted flag
            if (DeletedFlag)
            {
                // After a committed delete the id becomes 0, so State reports the object as New
                // and a later submit inserts it again.
                SetId(0);
                DeletedFlag = false;
            }
        }

        /// <summary>
        /// Checks run in priority order: Deleted overrides everything, and an id of zero or below
        /// counts as New even when modified.
        /// </summary>
        public DtoState State
        {
            get
            {
                //Deleted object?
                if (DeletedFlag)
                {
                    return DtoState.Deleted;                    
                }

                //New object?
                if (base.Id <= 0)
                { 
                    return DtoState.New;
                }

                //Modified object?
                if (ModifiedFlag)
                {
                    return DtoState.Modified;
                }
                return DtoState.Synchronised;
            }
        }

        public virtual void SaveToDataRow(DataRow dr, IMemberToColumnMap nameMap)
        {
            // Derived classes call this first so the key column is written along with their own
            // fields.
            dr[nameMap.FindColumnName("m_id")] = m_id;
        }

        public virtual void ReadFromDataRow(DataRow dr, IMemberToColumnMap nameMap)
        {
            // Column names are resolved through the map, so the table layout can differ from the
            // member names.
            m_id = Utils.ObjToInt(dr[nameMap.FindColumnName("m_id")]);
        }
        #endregion
    }
}
