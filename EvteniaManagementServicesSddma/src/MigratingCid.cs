using System.Collections.Generic;
using System.Text.RegularExpressions;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Sddma;
using Credentials = Evtenia.Management.Protocol.Parser.Credentials;

namespace Evtenia.Management.Services.Sddma
{
	/// <summary>
	/// Abstracts the concept of a 9x cid that that needs migrating.
	/// Instances are migrated either by renaming or re-subscribing.
	/// </summary>
	internal sealed class MigratingCid
	{
		// GUID of EE SAV for Mac OS X...
		public const string EeSavOsxProductGuid = "8BAA10C1-3844-465E-919C-D778AC720090";
		
		// Product Line of ESC for OSX 10.2 onwards...
		public const string EscOsxTenDotTwoOnwardsProductLine = "8BAA10C1-3844-465E-919C-D778A5407708";
		
		// GUID of ES 2.0 Server Component for XP...
		public const string Es2ScpXpProductGuid = "F26F7EC0-1302-4DA7-8B6B-A5383051D41A";
		
		// GUID of EE SAV for XP...
		public const string EeSavXpProductGuid = "80406593-8F6F-4E0F-89F2-0DB727FF9EAE";
		
		// GUID of EE Client Security for XP...
		public const string EeCscXpProductGuid = "C311B965-1C90-432F-9437-63875BA878F7";

		/// <summary>
		/// Creates a migrating cid from the parser generated event args and equivalant
		/// package.
		/// </summary>
		/// <param name="cid">A legacy 9x cid.</param>
		/// <param name="package">A package that references that 9x cid.</param>
		public MigratingCid(Cid cid, Package package)
		{
            // The package passed in must be the same package, by id, that the cid refers to. The
            // specification pairs this package with the cid's share.
            Contract.Requires(null != cid);
            Contract.Requires(null != cid.share);
            Contract.Requires(null != cid.package);
            Contract.Requires(null != package);
            Contract.Requires(cid.package.id == package.id);

			this.cid = cid;
			this.package = package;

            referencingPolicies = new List<LegacyUpdatingPolicy>();
			cidSpecification = new CidSpecification();
			cidSpecification.package = this.package;
			cidSpecification.share = this.cid.share;
		}

		/// <summary>
		/// The cid (package + share).
		/// </summary>
		public CidSpecification Cid
		{
			get { return cidSpecification; }
		}

		/// <summary>
		/// The credentials...
		/// </summary>
		public Credentials Credentials
		{
			get
			{
                // A new empty credentials object is built on every read, so changing it never
                // affects the cid.
                Credentials emptyCredentials = new Credentials();
                emptyCredentials.user = "";
                emptyCredentials.password = "";

				return (cid.credentials ?? emptyCredentials);
			}
		}

		/// <summary>
		/// The policies that are referencing this cid...
		/// </summary>
		public List<LegacyUpdatingPolicy> ReferencingPolicies
		{
			get { return referencingPolicies; }
		}

		/// <summary>
		/// Determines whether this cid is referenced by the given policy.
		/// </summary>
		/// <param name="policy">A policy.</param>
		/// <returns>True or false.</returns>
		public bool IsReferencedByPolicy(LegacyUpdatingPolicy policy)
		{
			return referencingPolicies.Exists(delegate(LegacyUpdatingPolicy matchingPolicy) {
				// Policies are matched by name and not by reference, so two policy objects with
				// the same name count as the same policy.
				return matchingPolicy.Name == policy.Name;
			});
		}

		/// <summary>
		/// The SGM subscription for this cid, or null if one is not available.
		/// </summary>
		public Management.Sddma.IProductRelease Subscription
		{
			get
			{
				return subscription;
			}
			set
			{
				subscription = value;
			}
		}

		/// <summary>
		/// Determines if this is an EE SAV For Mac OS X cid...
		/// </summary>
		public bool IsEeSavOsxCid
		{
			get
			{
				return MigrationUtils.AreProductLinesEqual(NormalisedProductGuid, EeSavOsxProductGuid);
			}
		}

		/// <summary>
		/// Determines if this is an ES 2.0 Server Component For XP cid...
		/// </summary>
		public bool IsEs2ScpXpCid
		{
			get
			{
                return MigrationUtils.AreProductLinesEqual(NormalisedProductGuid, Es2ScpXpProductGuid);
			}
		}

		/// <summary>
		/// Determines if this is one of the two product GUIDs that we produced to
		/// represent NetWare in development releases of Enterprise Console 3...
		/// </summary>
		public bool IsNetwareCid
		{
			get
			{
				return (NetwareProducts.Contains(NormalisedProductGuid));
			}
		}

		// This is somewhat special to net ware since we changed it around in
		// dev releases (and hence cids can vary).
		private static readonly List<string> NetwareProducts = new List<string>(
			new string[] { "f8b9ffafdf6c41d2a081975a3d7bd0d7", "3d9f7fafaa5f421fac282ad1d04a8183"});

		/// <summary>
        /// Regular expression to find the home folder in an address (eg will report '\es9x' in 
        /// 'foo\bar\es9x' and in 'foo\bar\es9x\').
		/// </summary>
		internal static Regex DefaultHomeFolderRegex = new Regex(
            @"[^\\/]+([\\/](?:
                                   (?:es9x|esnt|savscfxp|esxp|esosx|savlinux)
                                  |(?:eesavunix([\\/][^\\/]+))
                                  |(?:(?:unixinst)[\\/][^\\/]+(?:[\\/][^\\/]+)?)
                                  |(?:sys[\\/](?:sweep|evtenia)[\\/][^\\/]+)
                                )
                            ([\\/])?)$",
			RegexOptions.CultureInvariant | 
			RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);

		/// <summary>
		/// The UNC of the share the cid is held within, including the name of the cid...
		/// </summary>
		public string LegacyPolicyCompatibleNormalisedAddress
		{
			get
			{
				string address = NormalisedAddress;

				Match match = DefaultHomeFolderRegex.Match(address);
				if(!match.Success)
				{
					return address;
				}

				// Only group 2 and group 3 are removed. For a match on 'es9x' group 2 is empty, so
				// at most the trailing separator is stripped. For '...\eesavunix\x' the '\x' part
				// is removed.
				Contract.Assert(4 == match.Groups.Count);
				string foldersToRemove = match.Groups[2].Value + match.Groups[3].Value;
				string updatingAddress = address.Substring(0, address.Length - foldersToRemove.Length);
				return updatingAddress;
			}
		}

		/// <summary>
		/// The UNC of the possible share the cid is migrated into, if any share
		/// existed in the old cid address itself...
		/// </summary>
		/// <remarks>
		/// NOTE: The UNC returned will contain incomplete UNCs eg '\\foo\bar' not
		/// '\\foo\bar\' for the benefit of LegacyPolicyCompatibleAddress tests.
		/// </remarks>
		public string PotentialAddressOfDestinationShareContainingMigratedCid
		{
			get
			{
				string address = NormalisedAddress;
				// NetWare cid addresses vary, so they are returned whole and never cut back to a
				// share.
				if(IsNetwareCid)
					return address;
				
				Match homeFolderMatch = DefaultHomeFolderRegex.Match(address);
				if(!homeFolderMatch.Success)
				{
					string protocol = null;
					string hostName = null;
					string shareName = null;
					string folderPath = null;

					MigrationUtils.SplitUpdatingAddress(address, out protocol, out hostName, out shareName, out folderPath);
					int lastFolderDelim = address.LastIndexOfAny("\\/".ToCharArray());
					// With no home folder match, the last path segment is dropped. For example
					// '\\h\s\a\b' becomes '\\h\s\a', while '\\h\s' stays the same.
					if(folderPath.Length > 0 && lastFolderDelim >= 0)
					{
						address = address.Substring(0, lastFolderDelim);
					}
					return address;
				}

				Contract.Assert(4 == homeFolderMatch.Groups.Count);
				// Removes the whole home-folder suffix. For example '\\h\s\x\es9x' becomes
				// '\\h\s\x'.
				string uncFoldersToRemove = homeFolderMatch.Groups[1].Value;
				string uncOfShareAddress = address.Substring(0, address.Length - uncFoldersToRemove.Length);
				return uncOfShareAddress;
			}
		}

		/// <summary>
		/// Determines if this cid has an address which has been normalised OK.
		/// </summary>
		/// <remarks>
		/// Normalisation obviously requires the address to be in the correct
		/// form.  Cids whose addresses could not be normalised are to be left behind
		/// in their legacy policies untouched.
		/// </remarks>
		/// <seealso cref="NormalisedAddress"/>
		public bool IsAddressValid
		{
			// Normalisation runs again on each access. Invalid addresses are null, so later
			// properties that depend on the address return null or fall through.
			get { return null != NormalisedAddress; }
		}

		/// <summary>
		/// The complete and unmodified address of the cid.
		/// </summary>
		public string Address
		{
			get { return Cid.share.uri; }
		}

		/// <summary>
		/// The complete and normalised address of the cid.
		/// </summary>
		public string NormalisedAddress
		{
			get
			{
				if(string.IsNullOrEmpty(Address))
					return null;

				return MigrationUtils.NormaliseUpdatingAddress(Address);
			}
		}

		/// <summary>
		/// Gets the unmodified product guid of the cid as it appeared in the package
		/// that references it.
		/// </summary>
		public string ProductGuid
		{
			get
			{
				return package.productGuid;
			}
		}

		/// <summary>
		/// Gets the normalised product guid of the cid as it appeared in the package
		/// that references it.
		/// </summary>
		public string NormalisedProductGuid
		{
			get { return MigrationUtils.NormaliseGuid(ProductGuid); }
		}

		/// <summary>
		/// Determines the name of the host off the cid's UNC.
		/// </summary>
		/// <returns>A string, or null if undetermined.</returns>
		public string HostName
		{
			get
			{
				string address = NormalisedAddress;
				if(string.IsNullOrEmpty(address))
					return null;
				
				string hostName = null;
				
				MigrationUtils.GetHostNameFromUncAddress(address, out hostName);
				
				return hostName;
			}
		}

		/// <summary>
		/// Gets the package version associated with the cid.
		/// </summary>
		public string PackageVersion
		{
			get
			{
				return package.version;
			}
		}

		/// <summary>
		/// Determines if the cid is a fixed version package...
		/// </summary>
		public bool IsFixedVersionPackage
		{
			get
			{
				// A package that does not track the latest release is pinned to a fixed version.
				return !package.latest;
			}
		}

		/// <summary>
		/// Determines if the cid is no longer subscribed to...
		/// </summary>
		public bool IsStale
		{
			get { return !package.subscribed; }
		}

		/// <summary>
		/// Determines if this cid is referenced by any policies...
		/// </summary>
		public bool IsReferenced
		{
			get
			{
				return referencingPolicies.Count > 0;
			}
		}
		
		/// <summary>
		/// Determines if an SGM subscription has been found for this cid's UNC...
		/// </summary>
		public bool IsSubscriptionAvailable
		{
			get { return null != subscription; }
		}

		private readonly Cid cid;
		private readonly CidSpecification cidSpecification;
		private readonly Package package;
		private readonly List<LegacyUpdatingPolicy> referencingPolicies;
		private Management.Sddma.IProductRelease subscription;
	}
}
