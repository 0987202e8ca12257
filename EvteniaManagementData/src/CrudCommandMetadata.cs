using System;
using System.Reflection;
using System.Collections.Generic;
using log4net;

namespace Evtenia.Management.Data
{    
    /// <summary>
    /// Base class that holds all the information required by the Data Access Layer
    /// to allow it to map from a database column to internal member variables. Note that
    /// these always relate to a single table.
    /// </summary>
    public class CrudCommandMetadata : ICrudCommandMetadata, IDisposable
    {
        /// <summary>
        /// Base constructor - Sets up command names to be stored in the object    
        /// </summary>
        protected CrudCommandMetadata(string tableName)
        {            
                        
            // Each definition covers exactly one table. The table name is also used as the
            // adapter's table mapping in PersistAll.
            m_memberToColumnMap = new MemberToColumnMap(tableName);
            // There is one slot per CrudOperation, indexed by the enum's value. A slot never set
            // stays null, and that null is the name the property returns.
            m_commandNames = new string[(int)CrudOperation.NumberOfOperations];

            m_relationUpdateCommands = new Dictionary<Type, RelationUpdateMetadata>();
            m_relationFetchCommands = new Dictionary<Type, RelationCommandMetadata>();
        }

        /// <summary>
        /// Method AddCommandName
        /// </summary>
        /// <param name="operation">CrudOperation </param>
        /// <param name="commandName">string </param>
        protected void AddCommandName(CrudOperation operation, string commandName)
        {
            // NumberOfOperations is only the count of the enum, so using it as an index would go
            // past the end of the array.
            if (operation == CrudOperation.NumberOfOperations)
            {
                string errorMsg = "CrudCommandMetadata.AddCommandName";

                log.Error(errorMsg);
                throw new ArgumentException(errorMsg);
            }

            // Registering the same operation again overwrites the earlier name.
            m_commandNames[(int)operation] = commandName;
        }

        /// <summary>
        /// Method AddMemberToColumnMapEntry
        /// </summary>
        /// <param name="entry">MemberToColumnMapEntry </param>
        protected void AddMemberToColumnMapEntry(MemberToColumnMapEntry entry)
        {
            // Rejects a null entry before it reaches the map.
            Utils.AssertNullParameter(entry, "AddMemberToColumnMapEntry");
            m_memberToColumnMap.Add(entry);
        }
         #region ICrudCommandMetadata members
        
        /// <summary>
        /// Read-only accessors for the command name
        /// </summary>
        public string SelectCommandName
        {
            get
            {
                return m_commandNames[(int)CrudOperation.Select];
            }
        }

        /// <summary>
        /// Read-only accessors for the command name
        /// </summary>
        public string InsertCommandName
        {
            get
            {
                return m_commandNames[(int)CrudOperation.Insert];
            }
        }

        /// <summary>
        /// Read-only accessors for the command name
        /// </summary>
        public string UpdateCommandName
        {
            get
            {
                return m_commandNames[(int)CrudOperation.Update];
            }
        }

        /// <summary>
        /// Read-only accessors for the command name
        /// </summary>
        public string DeleteCommandName
        {
            get
            {
                return m_commandNames[(int)CrudOperation.Delete];
            }
        }

        /// <summary>
        /// Read-only accessor for the MemberToColumnMap instance
        /// </summary>   
        public IMemberToColumnMap MemberToColumnMap { get { return (IMemberToColumnMap)m_memberToColumnMap; } }

        /// <summary>
        /// Read-only accessor for the RelationUpdateCommands
        /// </summary>
        public IDictionary<Type, RelationUpdateMetadata> RelationUpdateCommands { get { return m_relationUpdateCommands; } }

        /// <summary>
        /// Read-only accessor for the RelationFetchCommands
        /// </summary>
        public IDictionary<Type, RelationCommandMetadata> RelationFetchCommands { get { return m_relationFetchCommands; } }
        #endregion

        #region IDispose

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose(bool disposing)
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // The guard makes Dispose safe to call more than once. The map is disposed only on the
            // first explicit call.
            if (!m_isDisposed)
            {
                // When called from the finalizer, the map is not touched, because it may already
                // have been finalized itself.
                if (disposing)
                {
                    if (m_memberToColumnMap != null)
                    {
                        m_memberToColumnMap.Dispose();
                    }
                }
            }

            m_isDisposed = true;
        }
        #endregion

        /// <summary>
        /// Destructor
        /// </summary>
        ~CrudCommandMetadata()
        {
            // Runs only when Dispose was never called, since Dispose suppresses finalization.
            Dispose(false);
        }

        #region Data members
        /// <summary>
        /// Member variables
        /// </summary>
        private MemberToColumnMap m_memberToColumnMap;
        private Dictionary<Type, RelationUpdateMetadata> m_relationUpdateCommands;
        private Dictionary<Type, RelationCommandMetadata> m_relationFetchCommands;
        private string[] m_commandNames;
        private bool m_isDisposed;

        /// <summary>
        /// Logging object
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);        
        #endregion
    }
}
