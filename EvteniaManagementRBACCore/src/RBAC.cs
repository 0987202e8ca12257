/*
 * Models role-based access control as users, roles and permissions, with list-backed collections
 * and data-access interfaces, all exposed to COM. A Role holds its own lists of permissions and
 * users, and records each grant, revoke, assignment, removal and rename in its own audit batch. A
 * User computes its effective permissions on each read by merging the permission collections of
 * the roles in its own role list, dropping repeated names. Every collection finds items by exact,
 * case-sensitive name. UserCollection and PermissionCollection define equality by comparing their
 * formatted text.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Evtenia.Management.Data;
using Evtenia.Management.Auditing.Interfaces;
using System.Runtime.InteropServices;
using System.Linq;

namespace Evtenia.Management.RBAC.Core
{
	//----------------------------------------------------------------
	[Guid("144DBDE0-997F-4a64-BBCC-00B1173DF225")]
    [ComVisible(true)]
	public interface IUser
	{
        /// <summary>
        /// Computed on each read from the roles the user belongs to, not stored on the user.
        /// </summary>
        IPermissionCollection Permissions { get; }
        IRoleCollection       Roles { get; }
        String                Name { get; set; }
	}

    //----------------------------------------------------------------
    [ComVisible(true), Guid("9A35E4E2-1E86-4f3f-B5BD-B1C444E87716")]
    public interface IUserCollection : IEnumerable<IUser>
    {
        /// <summary>
        /// Returns the first user whose name matches exactly, or null when none does.
        /// </summary>
        IUser ItemByName(String nameArg);
        int   Count { get; }
    }

	//----------------------------------------------------------------
	[Guid("BC15D9A6-3759-437c-AEB3-A09CD98716C2")]
	[ComVisible(true)]
	public class UserCollection : IUserCollection
    {
        // Internals
        IList<IUser> m_users = new List<IUser>();

        public UserCollection()
        {}

        /// <summary>
        /// Copies each User into this collection's own list, so later changes to the caller's list
        /// do not show up here.
        /// </summary>
        public UserCollection(IList<User> users)
        {
            foreach (User user in users)
            {
                m_users.Add(user);
            }
        }

        /// <summary>
        /// Keeps the caller's list itself rather than a copy, so the caller's later additions and
        /// removals show up through this collection.
        /// </summary>
        public UserCollection(IList<IUser> users)
        {
            m_users = users;
        }

        /// <summary>
        /// Linear scan using String.Equals, which is ordinal and case-sensitive, so "Admin" does
        /// not match "admin".
        /// </summary>
        public IUser ItemByName(String nameArg)
        {
            foreach (IUser user in m_users)
            {
                if (user.Name.Equals(nameArg))
                {
                    return user;
                }
            }
            return null;
        }

        /// <summary>
        /// An iterator over the live list, so items are read only as the caller enumerates.
        /// </summary>
        public IEnumerator<IUser> GetEnumerator()
        {
            foreach (IUser user in m_users)
            {
                yield return user;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count
        {
            get
            {
                return m_users.Count;
            }
        }

        /// <summary>
        /// Two collections are equal when their ToString texts match, so the same names in a
        /// different order are unequal. A null argument throws instead of returning false.
        /// </summary>
        public override bool Equals(object objArg)
        {
            if (objArg == null)
            {
                throw new ArgumentNullException("objArg");
            }
            return ToString() == objArg.ToString();
        }

        /// <summary>
        /// Hashes the same text Equals compares, so equal collections give equal hash codes.
        /// </summary>
        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        /// <summary>
        /// Concatenates one "User='name';" entry per user in list order, so users "a" and "b" give
        /// "User='a';User='b';". Invariant culture keeps the text the same on every machine.
        /// </summary>
        public override String ToString()
        {
            String text = "";
            foreach (IUser user in m_users)
            {
                text += String.Format(System.Globalization.CultureInfo.InvariantCulture,
                                      "User='{0}';", user.Name);
            }
            return text;
        }
    }

	//----------------------------------------------------------------
	[Guid("ECD8E02F-6EC6-462e-8B5C-84035CB4100E")]
    [ComDefaultInterface(typeof(IRole))]
    [ComVisible(true)]
	[Serializable]
	public class Role:DomainObjectBase, IRole
	{
        /// <summary>
        /// Collects audit events for changes made to this role while it is in memory.
        /// </summary>
        private AuditEventBatch m_auditEventBatch;

        public AuditEventBatch AuditEventLog
        {
            get { return m_auditEventBatch; }
            private set { m_auditEventBatch = value; }
        }

        
		#region Internals
        protected String m_name = "";
        protected IList<Permission> m_permissions = new List<Permission>();
        protected IList<User> m_users = new List<User>();
        #endregion

        /// <summary>
        /// Each role gets its own empty batch. Role(String) chains here, so the batch exists before
        /// the name is set.
        /// </summary>
        public Role()
        {
            AuditEventLog = new AuditEventBatch();
        }

        public Role(String name)
            : this()
        {
            // Assigns the field directly, so naming a role at construction records no rename
            // event.
            m_name = name;
        }

        /// <summary>
        /// Accepts only the concrete User type and a non-empty name. A user whose name is already
        /// assigned is ignored with no audit event, so assigning "bob" twice logs one UpdateType
        /// event.
        /// </summary>
        public void AssignUser(IUser userArg)
        {
            User user = userArg as User;
            if (user == null)
            {
                throw new NotSupportedException("parameter user must be type User");
            }

            if (user.Name.Length.Equals(0))
            {
                throw new ArgumentException("username is empty");
            }

            //See if user already in collection
            foreach (User u in m_users)
            {
                if (u.Name.Equals(user.Name))
                {
                    return;   //Nothing to do
                }
            }

            // track change
            m_users.Add(user);

            // Logged with the role's current name as target and the user's name as the value.
            AuditEventLog.Add(AuditAction.UpdateType, AuditTargetType.RbacRole, m_name, AuditParameterType.AssignedUsers, user.Name);
        }

        /// <summary>
        /// Removal relies on the list's own matching of the instance, not on the name comparison
        /// that AssignUser uses. The DeleteType event is added whether or not an item was actually
        /// removed.
        /// </summary>
        public void RemoveUser(IUser userArg)
        {
            User user = userArg as User;
            if (user == null)
            {
                throw new NotSupportedException("parameter user must be type User");
            }
            m_users.Remove(user);

            AuditEventLog.Add(AuditAction.DeleteType, AuditTargetType.RbacRole, m_name, AuditParameterType.AssignedUsers, user.Name);
        }

		/// <summary>
		/// Works like AssignUser but for permissions: concrete Permission type only, non-empty
		/// name, duplicate names ignored without logging.
		/// </summary>
		public void GrantPermission(IPermission permissionArg)
		{
			Permission permission = permissionArg as Permission;
			if (permission == null)
            {
                throw new NotSupportedException("parameter permission must be type Permission");
            }
            if (permission.Name.Length.Equals(0))
            {
                throw new ArgumentException("permission name is empty");
            }

            //See if permission already in collection
            foreach (Permission p in m_permissions)
            {
                if (p.Name.Equals(permission.Name))
                {
                    return;   //Nothing to do
                }
            }
            
            // track change
            m_permissions.Add(permission);

            AuditEventLog.Add(AuditAction.UpdateType, AuditTargetType.RbacRole, m_name, AuditParameterType.AssignedRights, permission.Name);
		}

		/// <summary>
		/// Like RemoveUser, removes by instance through the list and logs a DeleteType event under
		/// AssignedRights either way.
		/// </summary>
		public void RevokePermission(IPermission permissionArg)
		{
			Permission permission = permissionArg as Permission;
			if (permission == null)
            {
                throw new NotSupportedException("parameter permissionArg must be type Permission");
            }

            // track change
            m_permissions.Remove(permission);
            
            AuditEventLog.Add(AuditAction.DeleteType, AuditTargetType.RbacRole, m_name, AuditParameterType.AssignedRights, permission.Name);
		}

        /// <summary>
        /// Built through the PermissionCollection constructor that copies the list, so callers who
        /// add to the result do not change the role.
        /// </summary>
        public IPermissionCollection AssignedPermissions
        {
            get
            {
                return new PermissionCollection(m_permissions);
            }
        }

        /// <summary>
        /// Built through the copying UserCollection constructor, so the role's own user list cannot
        /// be changed through the result.
        /// </summary>
        public IUserCollection AssignedUsers
        {
            get
            {
                return new UserCollection(m_users);
            }
        }

        public String Name
        {
            get
            {
                return m_name;
            }

            // A rename is logged only when the role already has a non-empty name and the new name
            // differs. For example, "" to "Admin" logs nothing, and "Admin" to "Ops" logs
            // RenameType with target "Admin" and value "Ops".
            set
            {
                // track change
                if (m_name != String.Empty && m_name != value)
                {
                    AuditEventLog.Add(AuditAction.RenameType, AuditTargetType.RbacRole, m_name, AuditParameterType.Name, value);
                }
                // The field is updated after logging so the event can still record the old name as
                // its target.
                m_name = value;
            }
        }
    }

    //----------------------------------------------------------------
    [Guid("FCD736E8-E0F6-417d-89FB-0384416BE14E")]
    [ComVisible(true)]
    public interface IRoleCollection : IEnumerable<IRole>
    {
        /// <summary>
        /// Exposes only lookup and enumeration, with no Count, unlike the user and permission
        /// collections.
        /// </summary>
        IRole ItemByName(String nameArg);
    }

	//----------------------------------------------------------------
	[ComVisible(true)]
	[Guid("69EE549E-45C1-4c48-9BAE-9B160379D896")]
	public class RoleCollection:IRoleCollection
    {
        // Internals
        IList<IRole> m_roles = new List<IRole>();

        public RoleCollection()
        {}

        /// <summary>
        /// Keeps the caller's list by reference, so changes to it show up through this collection.
        /// </summary>
        public RoleCollection(IList<IRole> roles)
        {
            m_roles = roles;
        }

        /// <summary>
        /// Copies each Role into a separate list owned by this collection.
        /// </summary>
        public RoleCollection(IList<Role> roles)
        {
            foreach (Role role in roles)
            {
                m_roles.Add(role);
            }
        }

        public IRole ItemByName(String nameArg)
        {
            // Returns the first role with this exact name, or null when there is none.
            foreach (IRole role in m_roles)
            {
                if (role.Name.Equals(nameArg))
                {
                    return role;
                }
            }
            return null;
        }

        /// <summary>
        /// Yields the roles lazily in list order.
        /// </summary>
        public IEnumerator<IRole> GetEnumerator()
        {
            foreach (IRole role in m_roles)
            {
                yield return role;
            }        
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

	//----------------------------------------------------------------
	[Guid("3D7ED046-CD7D-427d-BB74-131C2463B016")]
	[ComVisible(true)]
	public interface IDaoFactory
	{
		/// <summary>
		/// Gives one access point to the three data-access interfaces for users, roles and
		/// permissions.
		/// </summary>
		IUserDao UserDao { get; }
		IRoleDao RoleDao { get; }
		IPermissionDao PermissionDao { get; }
	}

	//----------------------------------------------------------------
	[Guid("755D6694-220D-4af9-BFEF-AC59BAE7384A")]
	[ComVisible(true)]
	public interface IPermission
	{
		String Name { get; set; }
	}

	//----------------------------------------------------------------
	[Guid("867D64B4-D226-4a37-89AA-CA26463E0C17")]
    [ComVisible(true)]
	public interface IUserDao
	{
		/// <summary>
		/// The collection of every stored user.
		/// </summary>
		IUserCollection AllUsers { get; }

		IUser AddUser(String nameArg);

		void DeleteUser(IUser userArg);

		void UpdateUser(IUser userArg);
	}

	//----------------------------------------------------------------
	[Guid("6C7E05A2-AE41-4086-A99F-8EDDD78C3DF1")]
    [ComVisible(true)]
	public interface IRoleDao
	{
		IRoleCollection AllRoles { get; }

		IRole AddRole(String nameArg);

		/// <summary>
		/// Takes a name for the new role and an existing role as its source.
		/// </summary>
		IRole CloneRole(String nameArg, IRole roleArg);

		void DeleteRole(IRole roleArg);

		void UpdateRole(IRole roleArg);
	}

	//----------------------------------------------------------------
	[Guid("0BB36197-8E3C-43ea-900B-E9CBE9F8E822")]
    [ComVisible(true)]
	public interface IPermissionDao
	{
		IPermissionCollection AllPermissions { get; }

		IPermission AddPermission(String nameArg);

		void DeletePermission(IPermission permissionArg);

		void UpdatePermission(IPermission permissionArg);
	}

	//----------------------------------------------------------------
	[Guid("34E760E2-2C4C-4ff1-A277-BCAECCC5BA55")]
    [ComVisible(true)]
	public interface IPermissionCollection : IEnumerable<IPermission>
	{
		IPermission ItemByName(String nameArg);

        /// <summary>
        /// Adds to this collection the permissions from the argument whose names it does not
        /// already hold.
        /// </summary>
        void Union(IPermissionCollection collectionToJoinArg);

        int Count { get; }

        /// <summary>
        /// Returns the permission names as a plain array.
        /// </summary>
        String[] Names();
	}

    //----------------------------------------------------------------
    [Guid("EBC01B69-706D-49fa-B140-84F41541C1BF")]
    [ComVisible(true)]
    public interface IRole
    {
        void AssignUser(IUser userArg);
        void RemoveUser(IUser userArg);
        void GrantPermission(IPermission permissionArg);
        void RevokePermission(IPermission permissionArg);

        IPermissionCollection AssignedPermissions { get; }
        IUserCollection AssignedUsers { get; }

        String Name { get; set; }

        /// <summary>
        /// The batch of audit events gathered for changes made to this role.
        /// </summary>
        AuditEventBatch AuditEventLog { get; }
    }

	//----------------------------------------------------------------
	[Guid("755F8258-902E-44a3-9816-A5EDD610E76A")]
    [ComDefaultInterface(typeof(IUser))]
    [ComVisible(true)]
    [Serializable]
	public class User:DomainObjectBase, IUser
	{
		#region Internals
        protected String m_name = "";
        /// <summary>
        /// The roles this user belongs to. Both Permissions and Roles read from this list.
        /// </summary>
        protected IList<Role> m_roles = new List<Role>();
        #endregion

        public User()
        {
        }

        public User(String name)
        {
            m_name = name;
        }

        /// <summary>
        /// Builds a new collection on each read and merges each role's permissions into it, so the
        /// first instance seen for a name is kept. For example, roles {read, write} and {write,
        /// admin} give read, write, admin with a Count of 3.
        /// </summary>
        public IPermissionCollection Permissions
        {
            get
            {
                IPermissionCollection permissions = new PermissionCollection();
                foreach (IRole role in m_roles)
                {
                    permissions.Union(role.AssignedPermissions);
                }
                return permissions;
            }
        }

        /// <summary>
        /// Returns a copy, so adding to the result does not change the user's memberships.
        /// </summary>
        public IRoleCollection Roles
        {
            get
            {
                return new RoleCollection(m_roles);
            }
        }

        public String Name
        {
            get
            {
                return m_name;
            }

            // Unlike Role.Name, a change here records no audit event.
            set
            {
                m_name = value;
            }
        }
    }

	//----------------------------------------------------------------
	[Guid("769DEEE2-253A-4cd8-8396-5B8118A2E084")]
    [ComDefaultInterface(typeof(IPermission))]
    [ComVisible(true)]
    [Serializable]
	public class Permission:DomainObjectBase, IPermission
	{
        // Internals
        protected String m_name = "";

		public Permission()
        {}

        /// <summary>
        /// Sets the field directly. The parameterless constructor leaves the name as "".
        /// </summary>
        public Permission(String name)
        {
            m_name = name;
        }

        public String Name
        {
            get
            {
                return m_name;
            }

            set
            {
                m_name = value;
            }
        }
    }

	//----------------------------------------------------------------
	[Guid("3A6F7E16-7CDC-49cb-BB3B-EE389EF8A118")]
    [ComVisible(true)]
	public class PermissionCollection:IPermissionCollection
	{
		// Internals
        IList<IPermission> m_permissions = new List<IPermission>();
        
        public PermissionCollection()
        { }

        /// <summary>
        /// Keeps the caller's list by reference, so Union on this collection adds entries to that
        /// same list.
        /// </summary>
        public PermissionCollection(IList<IPermission> permissions)
        {
            m_permissions = permissions;
        }


        /// <summary>
        /// Copies each Permission into a list owned by this collection.
        /// </summary>
        public PermissionCollection(IList<Permission> permissions)
        {
            foreach (Permission p in permissions)
            {
                m_permissions.Add(p);
            }
        }

        /// <summary>
        /// Returns the first permission whose name matches exactly, or null when none does.
        /// </summary>
        public IPermission ItemByName(String nameArg)
        {
            foreach (IPermission permission in m_permissions)
            {
                if (permission.Name.Equals(nameArg))
                {
                    return permission;
                } 
            }
            return null;
        }

        public IEnumerator<IPermission> GetEnumerator()
        {
            foreach (IPermission permission in m_permissions)
            {
                yield return permission;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Each candidate is checked against the current contents, including entries added earlier
        /// in the same call, so repeated names inside the argument also collapse to one. A null
        /// argument throws when the loop starts.
        /// </summary>
        public void Union(IPermissionCollection collectionToJoinArg)
        {
            foreach (IPermission permissionToJoin in collectionToJoinArg)
            {
                // Each check is a linear ItemByName scan, so the merge takes time proportional to
                // the product of the two sizes.
                if (ItemByName(permissionToJoin.Name) == null)
                {
                    m_permissions.Add(permissionToJoin);
                }
            }
        }

        public int Count
        {
            get
            {
                return m_permissions.Count;
            }
        }

        /// <summary>
        /// Names come out in list order, so they match the order used by ToString.
        /// </summary>
        public String[] Names()
        {
            IEnumerable<String> names = from permission in m_permissions.Cast<IPermission>()
                                            select permission.Name;
            return names.ToArray();
        }

        /// <summary>
        /// Compares formatted text, so order matters and a null argument throws rather than
        /// returning false.
        /// </summary>
        public override bool Equals(object objArg)
        {
            if (objArg == null)
            {
                throw new ArgumentNullException("objArg");
            }
            return ToString() == objArg.ToString();
        }

        public override int GetHashCode()
        {
            // Hashes the same text Equals compares.
            return ToString().GetHashCode();
        }

        /// <summary>
        /// Builds one "Permission='name';" entry per item in invariant culture, so permissions read
        /// and write give "Permission='read';Permission='write';".
        /// </summary>
        public override String ToString()
        {
            String text = "";
            foreach (IPermission permission in m_permissions)
            {
                String interimString = String.Format(System.Globalization.CultureInfo.InvariantCulture,
                                      "Permission='{0}';", permission.Name);
                text += interimString;
            }

            return text;
        }
    }
}
