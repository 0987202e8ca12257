using System.Diagnostics.CodeAnalysis;
using log4net;

using Evtenia.Management.RBAC.Core;
using Evtenia.Management.Dali;


namespace Evtenia.Management.Data.Rbac
{
	/// <summary>
	/// Data access methods for Permission objects.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
	public class PermissionDao : DaoWithWilson<IPermission, Permission, PermissionWithWilson>, IPermissionDao
	{
    #region Constructors
    /// <summary>
    /// Constructor with Presist session argument
    /// </summary>
    /// <param name="persistSession">Persist session.</param>
    public PermissionDao(IPersistSession persistSession)
      : base(persistSession)
    {
    }
    #endregion

    #region Methods
    /// <summary>
		/// Create a new permission object
		/// </summary>
		/// <param name="nameArg">Name of object to create</param>
		/// <returns>Reference to newly created object</returns>
		public IPermission AddPermission(string nameArg)
		{
			IPermission newObject = CreateNew();
			newObject.Name = nameArg;
			// Persisted at once, as users and roles are; a duplicate name raises DuplicateDataException.
			Update(newObject);
			return newObject;
		}

		/// <summary>
		/// Fetch all permission objects from the database.
		/// </summary>
		/// <returns>A list of Permission objects</returns>
    public IPermissionCollection AllPermissions
		{
			get
			{
        // Reads every permission row on each property access.
        return new PermissionCollection(FetchAll());
			}
		}

		/// <summary>
		/// Delete one permission object
		/// </summary>
		/// <param name="permissionArg">Permission object to delete</param>
		/// <returns>This method returns void</returns>
		public void DeletePermission(IPermission permissionArg)
		{
      // Deleting a permission that is already gone returns without error.
      Delete(permissionArg);
		}

		/// <summary>
		/// Persist new or modified permission object
		/// </summary>
		/// <param name="permissionArg">The object to update</param>
		/// <returns>This method returns void</returns>
		public void UpdatePermission(IPermission permissionArg)
		{
			// Persists the whole object graph; a duplicate name raises DuplicateDataException.
			Update(permissionArg);
		}

		#endregion
	}
}
