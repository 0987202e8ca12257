using System;
using System.Collections.Generic;
using System.Linq;
using Evtenia.Management.Common;
using Evtenia.Management.DomainInfrastructure;
using System.Collections.ObjectModel;

namespace Evtenia.Management.Services.DomainInfrastructure
{
	/// <summary>
	/// A map of domain objects keyed on their id and <see cref="System.Type"/>.
	/// </summary>
	sealed internal class IdentityMap : IIdentityMap
	{
		#region Fields

		/// <summary>
		/// Keys combine id with the runtime type, so a subclass instance and a base class instance
		/// with the same id occupy separate entries.
		/// </summary>
		private IDictionary<ObjectIdentityKey, IDomainObject> map;

		#endregion
		#region Constructor

		/// <summary>
		/// Constructor.
		/// </summary>
		public IdentityMap()
			: this(new Dictionary<ObjectIdentityKey, IDomainObject>())
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="map">The dictionary to use.</param>
		internal IdentityMap(Dictionary<ObjectIdentityKey, IDomainObject> map)
		{
			this.map = map;
        }

		#endregion

		#region IIdentityMap Members

		/// <summary>
		/// Adds a database object to the map.
		/// </summary>
		/// <param name="obj">The object to be added to the map.</param>
		public void Add(IDomainObject obj)
		{
			Contract.Requires(obj != null);

			ObjectIdentityKey key = new ObjectIdentityKey(obj);
			// Indexer assignment replaces any object already stored under the same id and type
			// instead of throwing on a duplicate.
			map[key] = obj;
		}

		/// <summary>
		/// Removes an object from the map.
		/// </summary>
		/// <param name="obj">The object to remove.</param>
        /// <remarks>The object must be in the map. Check with <see cref="Contains(IDomainObject)"/> first if you are unsure.</remarks>
		public void Remove(IDomainObject obj)
		{
			Contract.Requires(obj != null);
			// Contains checks reference identity, so removing a different instance with the same
			// id and type breaks this precondition.
			Contract.Requires(Contains(obj));

			ObjectIdentityKey key = new ObjectIdentityKey(obj);
			map.Remove(key);

			Contract.Ensures(!Contains(obj));
		}


		public void RemoveAll(Type type)
		{
			// FindAll returns a separate list, so removing entries while iterating it does not
			// modify the collection being enumerated.
			foreach (IDomainObject obj in FindAll(type))
			{
				Contract.Assert(obj != null);

				Remove(obj);
			}
		}

		/// <summary>
		/// Returns a database object from the map using its key.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns>The object.</returns>
		/// <remarks>The key must be in the map.</remarks>
		public IDomainObject Find(ObjectIdentityKey key)
		{
			Contract.Requires(map.ContainsKey(key));

			return map[key];
		}

		/// <summary>
		/// Returns <see langword="true"/> if map contains <i>exactly</i> the given instance.
		/// </summary>
		/// <param name="obj">The object to test for.</param>
		/// <returns><see langword="true"/> if map contains <i>exactly</i> the given instance, <see langword="false"/> otherwise.</returns>
		/// <remarks>
		/// <para>In particular, it will result in <see langword="false"/> even when there is an object in the map that has 
		/// the same Id and Type as the given <paramref name="obj"/>.</para>
		/// </remarks>
		public bool Contains(IDomainObject obj)
		{
			Contract.Requires(obj != null);

			ObjectIdentityKey key = new ObjectIdentityKey(obj);

			//Storing into temp var is much faster than doing a Contains and then a
			//Get. Same for below.
			IDomainObject temp = null;
			if (map.TryGetValue(key, out temp))
			{
				Contract.Assert(temp != null);

				// Returns false when another instance with the same id and type is stored, so
				// callers can detect a stale copy.
				return Object.ReferenceEquals(obj, temp);
			}
			else
			{
				return false;
			}
		}

		public bool Contains(int id, Type type)
		{
			return map.ContainsKey(new ObjectIdentityKey(id, type));
		}

		public bool Contains<T>(int id)
		{
			return Contains(id, typeof(T));
		}

		public int Count
		{
			get { return map.Count; }
		}

		public IDomainObject Find(int id, Type type)
		{
			return Find(new ObjectIdentityKey(id, type));
		}

		public T Find<T>(int id) where T : IDomainObject
		{
			return (T)Find(id, typeof(T));
		}

		/// <summary>
		/// Matches the exact runtime type only; instances of derived types are not returned for a
		/// base type.
		/// </summary>
		public ReadOnlyCollection<IDomainObject> FindAll(Type type)
		{
			List<IDomainObject> list = new List<IDomainObject>();

			// Scans every key, so the cost grows with the whole map rather than with the number of
			// matches.
			foreach (ObjectIdentityKey key in map.Keys)
			{
				if (key.Type.Equals(type))
				{
					//not so pleasant but need to make sure that the return isn't null
					//according to FxCop
					IDomainObject temp = map[key];
					Contract.Assert(temp != null);

					list.Add(temp);
				}
			}

			return list.AsReadOnly();
		}

		public ReadOnlyCollection<T> FindAll<T>() where T : IDomainObject
		{
			List<T> rtn = new List<T>();
			foreach (IDomainObject id in FindAll(typeof(T)))
			{
				T item = (T)id;
				rtn.Add(item);
			}
			return rtn.AsReadOnly();
		}

		#endregion
	}
}
