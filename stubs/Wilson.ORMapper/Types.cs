// Stand-in for the Wilson ORMapper, written for this project (the ORMapper is not served by any registry):
// the small public types that Evtenia.Management.Data names besides ObjectSpace — the provider, tracking and depth enums, the
// interfaces that persisted classes implement, the exception, the transaction handed to notifications and the
// object set returned by GetObjectSet.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.Serialization;

namespace Wilson.ORMapper
{
    /// <summary>The database provider an ObjectSpace talks to. Only SQL Server (through SqlClient) exists here.</summary>
    public enum Provider
    {
        MsSql = 0,
    }

    /// <summary>The state an object starts with when StartTracking is called for it.</summary>
    public enum InitialState
    {
        /// <summary>Not in the database yet: the next PersistChanges inserts it.</summary>
        Inserted = 0,
        /// <summary>In the database as it is now: the next PersistChanges updates it.</summary>
        Updated = 1,
    }

    /// <summary>How far PersistChanges follows an object's relations.</summary>
    public enum PersistDepth
    {
        /// <summary>The object's own row and its link rows to objects that are already stored.</summary>
        SingleObject = 0,
        /// <summary>The object and the objects its relations hold directly.</summary>
        ChildObjects = 1,
        /// <summary>Every object reachable through relations.</summary>
        ObjectGraph = 2,
    }

    /// <summary>
    /// Lets a persisted class read and write its mapped members itself. When an entity implements it, the ObjectSpace
    /// uses it for every mapped member (keys, attributes and relations) instead of reflection.
    /// </summary>
    public interface IObjectHelper
    {
        object this[string memberName] { get; set; }
    }

    /// <summary>Events the ObjectSpace raises on a persisted object that implements this interface.</summary>
    public interface IObjectNotification
    {
        /// <summary>After the object's row was read and its attributes set (its relations are not loaded yet).</summary>
        void OnMaterialized(IDataRecord dataRecord);
        /// <summary>Before the object's INSERT, inside the transaction.</summary>
        void OnCreating(Transaction transaction);
        /// <summary>After the object's INSERT (its key is set), inside the transaction.</summary>
        void OnCreated(Transaction transaction);
        /// <summary>Before the object's UPDATE, inside the transaction.</summary>
        void OnUpdating(Transaction transaction);
        /// <summary>After the object's UPDATE, inside the transaction.</summary>
        void OnUpdated(Transaction transaction);
        /// <summary>Before the object's DELETE, inside the transaction.</summary>
        void OnDeleting(Transaction transaction);
        /// <summary>After the object's DELETE, inside the transaction.</summary>
        void OnDeleted(Transaction transaction);
        /// <summary>When a statement for this object failed; the transaction is rolled back afterwards.</summary>
        void OnPersistError(Transaction transaction, Exception exception);
    }

    /// <summary>
    /// A persistence failure of the ORMapper itself: above all an UPDATE or DELETE that found no row with the
    /// object's key and row version (changed or deleted by someone else since it was read). Errors from the
    /// database (SqlException, e.g. a unique violation) are not wrapped in it.
    /// </summary>
    [Serializable]
    public class PersistenceException : Exception
    {
        public PersistenceException() { }
        public PersistenceException(string message) : base(message) { }
        public PersistenceException(string message, Exception innerException) : base(message, innerException) { }
        protected PersistenceException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>The database transaction of one PersistChanges call, as handed to IObjectNotification.</summary>
    public sealed class Transaction
    {
        internal Transaction(SqlConnection connection, SqlTransaction sqlTransaction)
        {
            Connection = connection;
            SqlTransaction = sqlTransaction;
        }

        internal SqlConnection Connection { get; private set; }
        internal SqlTransaction SqlTransaction { get; private set; }
    }

    /// <summary>The objects GetObjectSet returned, in key order.</summary>
    public class ObjectSet<T> : Collection<T>
    {
        internal ObjectSet(IList<T> items) : base(items) { }
    }
}
