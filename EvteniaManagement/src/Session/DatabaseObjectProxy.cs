using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Evtenia.Management.Auditing.Interfaces;


namespace Evtenia.Management.Session
{
    /// <summary>
    /// Generalization of a cut-down database object.
    /// 
    /// The database object does not return the appropriate
    /// strongly typed object as this would require unnecessarily
    /// retrieving the object from the database.  This proxy
    /// object provides the most commonly accessed members
    /// of a database object.
    /// </summary>
    public class DatabaseObjectProxy<T> : IPersistentObject
    {
        /// <summary>
        /// Constructor <c>DatabaseObjectProxy</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public DatabaseObjectProxy(ISessionRegistrar session, string name, int id)
        {
            m_session = session;
            m_name = name;
            m_id = id;
            // Registration indexes the proxy by name, so a second object of the same type and name
            // in the session throws.
            m_session.Register<DatabaseObjectProxy<T>>(this);
        }

        /// <summary>
        /// Method <c>Delete</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public void Delete()
        {
            // Only removes the proxy from the session index; nothing is written to the database.
            m_session.Unregister<DatabaseObjectProxy<T>>(this);
        }

        /// <summary>
        /// Method <c>Delete</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        [SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
        public static void Delete(DatabaseObjectProxy<T> proxy)
        {
            proxy.Delete();
        }

        /// <summary>
        /// Property <c>Id</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public int Id
        {
            get
            {
                return m_id;
            }
        }

        /// <summary>
        /// Property <c>Name</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public string Name
        {
            get
            {
                return m_name;
            }
        }

        /// <summary>
        /// Property <c>Modified</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public bool Modified
        {
            get
            {
                // A proxy never reports changes, so Save does not treat it as dirty or spread
                // dirtiness from it.
                return false;
            }
        }

        /// <summary>
        /// Method <c>ForceModified</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public void ForceModified()
        {
        }

        /// <summary>
        /// Method <c>GetReferencingObjects</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public ICollection<IPersistentObject> GetReferencingObjects()
        {
            // Returns a fresh empty array, so dirty propagation stops at the proxy.
            return new IPersistentObject[] { };
        }

        /// <summary>
        /// Method <c>UpdateDatabaseObject</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public void UpdateDatabaseObject(AuditEventBatch auditEventBatch)
        {
        }

        /// <summary>
        /// Method <c>DatabaseObjectComitted</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public void DatabaseObjectCommitted()
        {
        }

        /// <summary>
        /// Method <c>DatabaseObjectRollback</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public void DatabaseObjectRollback()
        {
        }

        /// <summary>
        /// Variable <c>m_session</c> ...
        /// </summary>
        private ISessionRegistrar m_session;

        /// <summary>
        /// Variable <c>m_name</c> ...
        /// </summary>
        private string m_name;

        /// <summary>
        /// Variable <c>m_id</c> ...
        /// </summary>
        private int m_id;
    }
}
