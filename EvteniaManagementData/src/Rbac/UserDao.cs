using System.Diagnostics.CodeAnalysis;
using log4net;

using Evtenia.Management.RBAC.Core;
using Evtenia.Management.Dali;


namespace Evtenia.Management.Data.Rbac
{
	///<summary>
	///
	/// <para>This class provides the critical user wrapper that corresponds to IUser
	/// (which is a publicly visible read-only type).</para>
	///
	/// <para>The reason that this is wrappered around an implicit data-object (and not
	/// currently used directly) arises from the DALI model where the obvious sets of
	/// methods are effectively replicated as a pass through.</para>
	///
	/// <para>Note that the IUser interface provides an exactly specified interface to
	/// perisistent objects which is tightly controlled by the DAO api.</para>
	///</summary>
	[SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
	public class UserDao : DaoWithWilson<IUser, User, UserWithWilson>, IUserDao
	{
    /// <summary>
    /// Constructor with Presist session argument
    /// </summary>
    /// <param name="session">Persist session.</param>
    public UserDao(IPersistSession session)
      : base(session)
    {
    }

		#region Methods
		//--------------------------------------------------------------------------
		// This method creates a persistable user object.
		// All operations on an object must be followeds by an Update operation.
		// @param string user_name This user object shoud have a name.
		// @return IUser Return an untracked object.
		public IUser AddUser( string nameArg )
		{
			IUser newObject = CreateNew();
			newObject.Name = nameArg;
			// Persisted at once; a duplicate name raises DuplicateDataException.
			Update(newObject);
			return newObject;
		}

		//--------------------------------------------------------------------------
		// This method returns a list of all persistant user objects.
		// @return IUserCollection Users.
    public IUserCollection AllUsers
		{
			get
			{
        return new UserCollection(FetchAll());
			}
		}

		//--------------------------------------------------------------------------
		// This method updates any persistable user object.
		// @param IUser userArg - The object that should be updated.
    public void UpdateUser(IUser userArg)
		{
			// Persists the whole object graph, including role links.
			Update(userArg);
		}

		//--------------------------------------------------------------------------
		// This method deletes any persisitable user object.
		// @param IUser userArg - The object that should be deleted.
		public	void DeleteUser( IUser userArg )
		{
      // Deleting a user that is already gone is a silent no-op.
      Delete(userArg);
		}
		#endregion
  }
}
