using System;

namespace Evtenia.Management.Services.Sddma
{
	/// <summary>
	/// Encapsulates all the master criteria used to extract cids from the main
	/// bag of cids obtained from the package file.
	/// </summary>
	internal sealed class Criteria
	{
		public static Predicate<MigratingCid> And(Predicate<MigratingCid> one, Predicate<MigratingCid> two)
		{
			// The two predicates are evaluated with short-circuiting, so two is not called when
			// one is false. Or and Not follow the same pattern.
			return delegate(MigratingCid cid) {
				return one(cid) && two(cid);
			};
		}

		public static Predicate<MigratingCid> Or(Predicate<MigratingCid> one, Predicate<MigratingCid> two)
		{
			return delegate(MigratingCid cid) {
				return one(cid) || two(cid);
			};
		}

		public static Predicate<MigratingCid> Not(Predicate<MigratingCid> predicate)
		{
			return delegate(MigratingCid cid) {
				return !predicate(cid);
			};
		}

		/// <summary>
		/// A predicate that tests a cid to see if it is hosted on a given host name,
		/// eg its UNC will have exactly corresponding host name.
		/// </summary>
		public static Predicate<MigratingCid> CidIsOnHost(string hostName)
		{
			return delegate(MigratingCid cid) {
				
				// An empty host on either side means no match. This keeps the contract of
				// AreHostNamesIdentical, which rejects empty names.
				return ((false == string.IsNullOrEmpty(cid.HostName)) &&
						(false == string.IsNullOrEmpty(hostName)) &&
						MigrationUtils.AreHostNamesIdentical(cid.HostName, hostName));
			};
		}

		/// <summary>
		/// A predicate that tests a cid to see if it is referenced by a given
		/// legacy policy...
		/// </summary>
		public static Predicate<MigratingCid> CidIsReferencedByPolicy(LegacyUpdatingPolicy policy)
		{
			return delegate(MigratingCid cid) { return cid.IsReferencedByPolicy(policy); };
		}

		/// <summary>
		/// Predicate that tests a cids address to see if it is identical to some
		/// supplied address...
		/// </summary>
		public static Predicate<MigratingCid> CidHasLegacyPolicyCompatibleAddress(string address)
		{
			return delegate(MigratingCid cid) {
				// IsAddressValid is checked first so that the comparison is never given a null
				// normalised address.
				return ((false == string.IsNullOrEmpty(address)) &&
					cid.IsAddressValid &&
					MigrationUtils.AreCidAddressesIdentical(cid.LegacyPolicyCompatibleNormalisedAddress, address));
			};
		}

		/// <summary>
		/// Predicate that tests a cid package to see if it is the package with
		/// the supplied id.
		/// </summary>
		public static Predicate<MigratingCid> CidHasThePackageId(string id)
		{
			return delegate(MigratingCid cid) {
				// An exact, case-sensitive id comparison.
				return (cid.Cid.package.id == id);
			};
		}

		public static Predicate<MigratingCid> CidIsStale
		{
			get
			{
				return delegate(MigratingCid cid) {
					return cid.IsStale;
				};
			}
		}

		public static Predicate<MigratingCid> CidIsReferenced
		{
			get
			{
				return delegate(MigratingCid cid) {
					return cid.IsReferenced;
				};
			}
		}

		public static Predicate<MigratingCid> SubscriptionIsAvailableForCid
		{
			get
			{
				return delegate(MigratingCid cid) {
					return cid.IsSubscriptionAvailable;
				};
			}
		}
	}
}
