using System;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Data
{
    /// <summary>
    /// Base class for all Dto objects
    /// </summary>
    /// <remarks>
    /// This class implements common behaviours of all DTO classes
    /// such as access to primary key.
    /// All concrete sample classes should subclass it.
    /// </remarks>
    public class Dto : IDto
    {
        #region Constructors

        /// <overloads>Constructor</overloads>
        /// <summary>
        /// Constructor for class.
        /// </summary>
        /// <remarks>
        /// The constructor is <c>protected</c> to prevent
        /// explicit creation of an object of this type.
        /// </remarks>
        protected Dto()
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Read-only here; derived classes change the id through m_id, for example
        /// UnitOfWorkObject.SetId.
        /// </summary>
        public virtual int Id
        {
            get
            {
                return m_id;
            }
        }

        /// <summary>
        /// Protected so UnitOfWorkObject can read and write the id while the row is loaded or an
        /// object is reset.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Design",
            "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected int m_id;

        /// <summary>
        /// Returns DTO type.
        /// </summary>
        /// <remarks>
        /// DTO type referes to a DTO implementation class, which could
        /// be different from e interface, since one interface could
        /// have multiple implementations.
        /// </remarks>
        public virtual Type DtoType
        {
            get
            {
                // The runtime class, which can differ from the interface type the dao is keyed on.
                return GetType();
            }
        }

        /// <summary>
        /// A flag which is set when an object has been deleted.
        /// </summary>
        /// <remarks>
        /// An object that has been deleted is actually marked for deletion
        /// in the data abstraction layer. The reason for this is to allow
        /// the deletion to become permanent after the associated
        /// transaction is committed.
        /// </remarks>
        public bool DeletedFlag
        {
            // Set instead of removing the object, so the delete only becomes permanent when the
            // transaction commits.
            get
            {
                return m_deletedFlag;
            }
            set
            {
                m_deletedFlag = value;
            }
        }

        private bool m_deletedFlag;

        /// <summary>
        /// Read by UnitOfWorkObject.State to tell Modified from Synchronised.
        /// </summary>
        public bool ModifiedFlag
        {
            get
            {
                return m_modifiedFlag;
            }
            set
            {
                m_modifiedFlag = value;
            }
        }

        private bool m_modifiedFlag;

        #endregion

        #region IDto Members


        /// <summary>
        /// Reference to the Dao object which may be used to fetch related objects.
        /// </summary>
        /// <remarks>
        /// 
        /// Most DTO will have relationships to other DTO objects for instance a 
        /// <c>EmployeeDto</c> may have a reference to the boss, a <c>DeptDto</c>
        /// containing his/her department etc.
        /// It would be difficult to maintain referential integrity if one allowed
        /// the application to modify people, depts independantly ie. it would be
        /// too easy to for instance null an employee's Dept.
        /// 
        /// Instead of providing the set members. The Dao member functions should attempt
        /// to synchronise the objects before returning.
        /// 
        /// As an example consider the fetch method of the <c>EmployeeDao</c>. The method would
        /// fetch all the employee data, however instead of returning just the dept ID of the
        /// employee, the <c>EmployeeDao</c> could connect the <c>DeptDto</c> object to the
        /// <c>EmployeeDto</c> object. This is done by setting the <c>Dao</c> property of the
        /// <c>DeptDto</c> object thus instructing the employee to fetch the correct 
        /// department using the <c>DeptDao</c> object when required.
        /// </remarks>
        public IDaoImplementation Dao
        {
            // Assigned by TDao.CreateNewObject to the dao that created the object.
            set
            {
                m_dao = value;
            }
            get
            {
                return m_dao;
            }
        }

        private IDaoImplementation m_dao;

        public ISqlConnectionContext SqlContext
        {
            get
            {
                return m_sqlConnectionContext;
            }
            set
            {
                // Null is rejected so code reaching the context through the object never finds it
                // missing.
                Utils.AssertNullParameter(value, "Dto: PersistSession property");
                m_sqlConnectionContext = value;
            }
        }

        private ISqlConnectionContext m_sqlConnectionContext;
        #endregion
    }
}
