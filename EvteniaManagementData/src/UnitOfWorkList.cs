#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Evtenia.Management.Dali;

#endregion // Using Directives

namespace Evtenia.Management.Data
{
  /// <summary>
  /// This class defines a list datastructure that stores DTO objects.
  /// This class may be used by UoW implementations.
  /// </summary>
  [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
  public class UnitOfWorkList<T1, T2, TPersister> : TracedList<T2>, IUnitOfWorkList
    where T1 : IDto
    where T2 : IDto
    where TPersister : IDto
  {
    #region Constructor
    /// <summary>
    /// Constructor
    /// </summary>
    public UnitOfWorkList( int containerId)
    {
      // Stored once and never changed; ContainerId only exposes it.
      m_containerId = containerId;
    }
    #endregion
    #region Properties
    public int ContainerId
    {
      get { return m_containerId; }
    }

    /// <summary>
    /// Type of DTO objects stored in this list.
    /// </summary>
    public Type IDtoType1
    {
      get { return typeof(T1); }
    }

    /// <summary>
    /// Type of DTO objects stored in this list.
    /// </summary>
    public Type IDtoType2
    {
      get { return typeof(T2); }
    }


    /// <summary>
    /// PersisterKey of DTO objects stored in this list.
    /// </summary>
    public Type PersisterKey
    {
      get { return typeof(TPersister); }
    }

    #endregion

    #region Methods
    /// <summary>
    /// Get a list of object ids with object data changes. Ie, create object,
    /// update object or delete object operations may have been performed.
    /// This list does not contain ids of objects that have become current during the
    /// persist opertion.
    /// </summary>
    /// <returns>A list of opject ids.</returns>
    public System.Collections.ObjectModel.ReadOnlyCollection<int> GetObjectIdList()
    {
      List<int> objectIdList = new List<int>();

      // Only items with DeletedFlag false contribute an id; with three items where one is deleted,
      // the returned list holds two ids.
      foreach( T2 iDto in this )
      {
        // Do not return log entries that have become current (deleted)
        // as part of the persist operation. These entries are
        // automatically removed as the result of the server-side
        // log rollover opertion and should not be removed explicitly.
        if( ! iDto.DeletedFlag )
        {
          objectIdList.Add(iDto.Id);
        }
      }

      // Callers get a read-only view and cannot alter the id list through it.
      return objectIdList.AsReadOnly();
    }

    /// <summary>
    /// Update cache to reflect the fact that it is now in sync (i.e. equal) to data
    /// on the backing store for this list. This may encompass creating,
    /// deleting and/or updating object data on the backing store. For as
    /// log entries this routine is almost the same as PurgeDeletedList but
    /// will be different for other classes that are more mutable.
    /// </summary>
    public void NotifySynchronised()
    {
      // Here we have deleted entries that are still in the list. This should never
      // happen for as log entries, but this class might also be used for other
      // kinds of log classes and in this case we want these items removed from
      // the cache once we delete them on the backing store.

      // First create a temporary list for the items to be removed. This is needed to avoid
      // a list modified exception in foreach.
      T2[] removeList = new T2[Count];
      // Snapshot the current items into an array so that removing entries below does not modify
      // the collection being enumerated.
      CopyTo(removeList, 0); // Add current list to the remove list

      // Only entries flagged as deleted are dropped; live entries stay in the cache. An empty list
      // yields an empty array and nothing is removed.
      foreach (T2 iDto in removeList)
      {
        if (iDto.DeletedFlag)
        {
          Remove(iDto);
        }
      }

      // Cleared last, after the deleted entries are gone, so the list is reported unmodified only
      // once it matches the backing store.
      ModifiedFlag = false;
    }


    #endregion

    private int m_containerId;
  }
}
