namespace Evtenia.Management.Session
{
  /// <summary>
  /// PersistentObjectState defines various valid lifecycle state assignments
  /// for instances of IPersistentObject.
  /// </summary>
  public enum PersistentObjectState
  {
    /// <summary>
    /// Lifecycle states of an IPersistentObject.
    /// </summary>
    Initialising = 0,
    InUse = 1,
    InUseDirty = 2,
    Committed = 3,
    Deleted = 4,
    /// <summary>
    /// Counterpart to Committed, matching DatabaseObjectRollback.
    /// </summary>
    RolledBack = 5,
    /// <summary>
    /// Counts as modified without data of its own changing (device control policies test for it).
    /// </summary>
    Subordinate = 6
  }
}
