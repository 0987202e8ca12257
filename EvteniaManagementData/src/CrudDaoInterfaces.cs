using System;
using System.Collections.Generic;
using System.Data;
using System.Collections.ObjectModel;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Data
{
    #region CrudOperation
    public enum CrudOperation
    {
        Insert,
        Select,
        Update,
        Delete,
        /// <summary>
        /// Marks the count of real operations and is not itself an operation.
        /// </summary>
        NumberOfOperations,
    }
    #endregion CrudOperation

    #region IColumnMap
    public interface IMemberToColumnMap
    {
        string FindColumnName(string memberName);
        string FindPropertyName(string columnName);
        string TableName
        {
            get;
        }

        IEnumerable<MemberToColumnMapEntry> GetAll();
        void Add(MemberToColumnMapEntry newPair);
        DataTable CreateTable();
    }
    #endregion //IColumnMap

    #region IUnitOfWorkCachable
    /// <summary>
    /// DtoState reuses these numeric values, so the two enums convert by cast; reordering either
    /// breaks that.
    /// </summary>
    public enum UnitOfWorkObjectState
    {
        Unknown,
        New,
        Synchronised,
        Updated,
        Deleted
    }

    /// <summary>
    /// These are the different DTO states
    /// </summary>
    public enum DtoState
    {
        Unknown = UnitOfWorkObjectState.Unknown,
        New = UnitOfWorkObjectState.New,
        Synchronised = UnitOfWorkObjectState.Synchronised,
        /// <summary>
        /// Modified takes the value of Updated, so the two names differ.
        /// </summary>
        Modified = UnitOfWorkObjectState.Updated,
        Deleted = UnitOfWorkObjectState.Deleted
    }

    /// <summary>
    /// UoW cachable objects are to implement this interface
    /// </summary>
    public interface IUnitOfWorkObject : IDto
    {
        /// <summary>
        /// Set the ID of the object
        /// </summary>
        /// <param name="value">Value to be used for the id</param>
        void SetId(int value);

        /// <summary>
        /// After an object has been saved, first a new id is retrieved (for inserts only), then
        /// we set the state to Synchronised, which is this method
        /// </summary>
        void NotifySynchronised();

        /// <summary>
        /// Accesses the state of this Uow object
        /// </summary>
        DtoState State
        {
            get;
        }

        Type IDtoType
        {
            get;
        }

        void SaveToDataRow(DataRow dr, IMemberToColumnMap nameMap);
        void ReadFromDataRow(DataRow dr, IMemberToColumnMap nameMap);
    }
    #endregion //IUnitOfWorkCachable

    #region ILockable
    /// <summary>
    /// Lockable objects are objects which lock and prevent modification until it is unlocked
    /// </summary>
    public interface ILockable
    {
        void Lock();
        void Unlock();
    }
    #endregion //ILockable

    #region IUowCache and CO

    /// <summary>
    /// This interface helps manage a Unit of Work cache
    /// </summary>
    /// <remarks>
    /// <para>To sync and use this data:</para>
    /// <list type="number">
    ///   <item>
    ///     <description>For each Uow object: Check <see cref="DtoState"/> and insert/update/delete accordingly. </description>
    ///   </item>
    /// </list>
    /// </remarks>
    public interface IUnitOfWorkCache
    {
        /// <returns>The input Dto object</returns>
        IUnitOfWorkObject Add(IUnitOfWorkObject uowObject);

        void Add(IUnitOfWorkList uowRelation);

        IUnitOfWorkCacheEntry Lookup(Type objectType, int objectID);

        /// <summary>
        /// Returns the entries of one type keyed by object id.
        /// </summary>
        IDictionary<int, IUnitOfWorkCacheEntry> Lookup(Type objectType);

        /// <remarks>This method will only be called when it is safe to remove this entry</remarks>
        void Remove(IUnitOfWorkObject uowObject);

        IList<Type> GetCachedTypes();

        IList<IUnitOfWorkList> GetCachedLists();
    }

    /// <summary>
    /// Interface for an entry returned by <see cref="IUnitOfWorkCache">IUnitOfWorkCache</see>
    /// </summary>
    public interface IUnitOfWorkCacheEntry
    {
        IUnitOfWorkObject TheObject
        {
            get;
        }
        DataRow TheDataRow
        {
            get;
            set;
        }
    }

    /// <summary>
    /// This interface is used to to manage a uow relation cache
    /// </summary>
    public interface IUnitOfWorkList
    {
        /// <summary>
        /// holds the parent of a relation list
        /// </summary>
        int ContainerId { get; }

        /// <summary>
        /// The two DTO types that the relation links.
        /// </summary>
        Type IDtoType1 { get; }

        Type IDtoType2 { get; }

        /// <summary>
        /// Key used to find the IPersisterFactory in IPersisterFactoryMap.
        /// </summary>
        Type PersisterKey { get; }

        /// <summary>
        /// Modified flag, indicating that this list has changed
        /// </summary>
        bool ModifiedFlag
        {
            get;
        }

        /// <summary>
        /// Accesses the object id list for this relation
        /// </summary>
        ReadOnlyCollection<int> GetObjectIdList();
        /// <summary>
        /// Notifies this object that it has been synchronised
        /// </summary>
        void NotifySynchronised();

    }
    #endregion // Cache

}
