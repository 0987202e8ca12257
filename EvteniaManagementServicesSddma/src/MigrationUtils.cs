using System.Globalization;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Evtenia.Management.Sddma;

namespace Evtenia.Management.Services.Sddma
{
	internal static class MigrationUtils
	{
		/// <summary>
		/// Strips braces and hyphens and lower-cases, so '{8BAA10C1-3844-...}' and
		/// '8baa10c1-3844-...' both become '8baa10c13844...'. A null guid throws rather than
		/// returning null.
		/// </summary>
		public static string NormaliseGuid(string guid)
		{
			return guid.Replace("{", "").Replace("}", "").Replace("-", "").ToLower(CultureInfo.InvariantCulture);
		}

		public static bool AreProductLinesEqual(string first, string second)
		{
			// Compares by normalised form only, so differences in case, braces or hyphens never
			// make two product lines unequal.
			return NormaliseGuid(first) == NormaliseGuid(second);
		}

		/// <summary>
		/// Takes an updating address (UNC or url style) and returns a "normalised" UNC address.
		/// This consists of a hostname, a sharename and a folder path...
		/// </summary>
		/// <param name="address">A string containing an updating address.</param>
		public static string NormaliseUpdatingAddress(string address)
		{
			Contract.Requires(!string.IsNullOrEmpty(address));

			string protocol = null;
			string hostName = null;
			string shareName = null;
			string folderPath = null;

			// Returns null rather than throwing when the address is neither a UNC nor an
			// afp/smb/http/https URL, or when it has no host or share.
			if(!SplitUpdatingAddress(address, out protocol, out hostName, out shareName, out folderPath))
			{
				return null;
			}

			Contract.Assert(null != protocol);
			Contract.Assert(false == string.IsNullOrEmpty(hostName));
			Contract.Assert(null != shareName);
			Contract.Assert(null != folderPath);

			// Normalise the address to hostname + sharename + folder path, UNC style...
			return JoinUpdatingAddress(null, hostName, shareName, folderPath);
		}

		/// <summary>
		/// Determines if the UNC addresses refer to the same CID.  Best attempts are
		/// made to normalise the paths and then to do a simple string comparison.
		/// </summary>
		/// <remarks>
		/// This method is of use to the migrator to work out if two differently
		/// subscribed 9x CIDs are in fact the same CID, and so will share the same SGM
		/// subscription...
		/// </remarks>
		/// <param name="cidPath1">A string containing a UNC</param>
		/// <param name="cidPath2">A string containing a UNC</param>
		public static bool AreCidAddressesIdentical(string cidPath1, string cidPath2)
		{
			Contract.Requires(!string.IsNullOrEmpty(cidPath1));
			Contract.Requires(!string.IsNullOrEmpty(cidPath2));

			// A quick exit for an exact case-insensitive match. It also covers two identical
			// strings that could not be normalised.
			if(0 == string.Compare(cidPath1, cidPath2, true, CultureInfo.InvariantCulture))
			{
				return true;
			}

			// Try to normalise them (this will strip any connection details we're
			// not interested in)...
			string cidNormalised1 = NormaliseUpdatingAddress(cidPath1);
			string cidNormalised2 = NormaliseUpdatingAddress(cidPath2);
			// If either address cannot be normalised, the two are treated as different and never
			// as equal.
			if(null == cidNormalised1 || null == cidNormalised2)
			{
				return false;
			}

			// Split each address up...
			string protocol1 = null;
			string hostName1 = null;
			string shareName1 = null;
			string folderPath1 = null;

			if(!SplitUpdatingAddress(cidNormalised1, out protocol1, out hostName1, out shareName1, out folderPath1))
			{
				return false;
			}

			string protocol2 = null;
			string hostName2 = null;
			string shareName2 = null;
			string folderPath2 = null;

			if(!SplitUpdatingAddress(cidNormalised2, out protocol2, out hostName2, out shareName2, out folderPath2))
			{
				return false;
			}

			// Compare the host names...
			Contract.Assert(false == string.IsNullOrEmpty(hostName1));
			Contract.Assert(false == string.IsNullOrEmpty(hostName2));

			if(false == AreHostNamesIdentical(hostName1, hostName2))
			{
				return false;
			}

			// Compare the share names...
			Contract.Assert(false == string.IsNullOrEmpty(shareName1));
			Contract.Assert(false == string.IsNullOrEmpty(shareName2));

			if(0 != string.Compare(shareName1, shareName2, true, CultureInfo.InvariantCulture))
			{
				return false;
			}

			// Compare the folder paths...
			Contract.Assert(null != folderPath1);
			Contract.Assert(null != folderPath2);

			// An empty folder path only matches another empty one, so '\\h\s' and '\\h\s\f'
			// differ.
			if(0 != string.Compare(folderPath1, folderPath2, true, CultureInfo.InvariantCulture))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Determines if the host names refer to the same host.
		/// </summary>
		/// <param name="hostName1">The first host name</param>
		/// <param name="hostName2">The second host name</param>
		public static bool AreHostNamesIdentical(string hostName1, string hostName2)
		{
			Contract.Requires(!string.IsNullOrEmpty(hostName1));
			Contract.Requires(!string.IsNullOrEmpty(hostName2));

			// In the interests of conceding only where it is reasonable to do so,
			// allow full names to match other full names, short names to match other
			// short names, but do not allow full names and short names to match
			// one another...
			//
			// The assumption is that in this situation the automatic migration
			// should fail and the cids will be transferred over to 'My SGG (Unmanaged)',
			// and the administrator will have to manually amalgamate these cids
			// into their branded SGG...
			//
			if((hostName1.Contains(".") && hostName2.Contains(".")) ||
				(!hostName1.Contains(".") && !hostName2.Contains(".")))
			{
				return 0 == string.Compare(hostName1, hostName2, true, CultureInfo.InvariantCulture);
			}

			char[] hostNameDelimiter = { '.' };

			// Only the first label of the qualified name is compared. For example 'srv.corp.local'
			// against 'srv' compares 'srv' with 'srv'.
			if(hostName1.Contains("."))
			{
				return 0 == string.Compare(hostName1.Split(hostNameDelimiter)[0], hostName2, true, CultureInfo.InvariantCulture);
			}
			else if(hostName2.Contains("."))
			{
				return 0 == string.Compare(hostName1, hostName2.Split(hostNameDelimiter)[0], true, CultureInfo.InvariantCulture);					
			}

			// Unreachable, because the checks above cover every combination of dotted and undotted
			// names.
			Contract.Assert(false, "Unexpected code executed.");
			return false;
		}

		/// <summary>
		/// Splits up an address into its component parts... protocol, hostName,
		/// shareName, folderPath.
		/// </summary>
		/// <param name="address">
		/// A string containing an updating address.
		/// </param>
		/// <param name="protocol">
		/// A string containing the protocol, or an empty string for a UNC.
		/// </param>
		/// <param name="hostName">
		/// A string containing a host name.
		/// </param>
		/// <param name="shareName">
		/// A string containing a share name.
		/// </param>
		/// <param name="folderPath">
		/// A string containing a folder path.
		/// </param>
		/// <remarks>
		/// NOTE: The folder path will have no leading and no trailing slash when
		/// returned, eg 'protocol/hostName/shareName/folderPath'.
		/// </remarks>
		public static bool SplitUpdatingAddress(string address, out string protocol, out string hostName, out string shareName, out string folderPath)
		{
			Contract.Requires(!string.IsNullOrEmpty(address));

			protocol = null;
			hostName = null;
			shareName = null;
			folderPath = null;
			
			// Cope with UNCs...

			if(address.StartsWith(@"\\"))
			{
				// The folder group takes everything after the share, including any trailing
				// backslash, and that is removed by the trim below. '\\h\s\a\b\' gives the folder
				// 'a\b'.
				Regex uncRegex = new Regex(@"^\\\\(?<HostName>[^\\]+)\\(?<ShareName>[^\\]+)\\?(?<FolderPath>.+)?$");
				Match uncMatch = uncRegex.Match(address);
				
				if(false == uncMatch.Success)
				{
					return false;
				}

				// An empty protocol marks a UNC, and JoinUpdatingAddress then rebuilds it with
				// backslashes.
				protocol = "";
				
				// Leading and trailing dots are trimmed, so 'host.' and 'host' give the same host
				// name.
				hostName = uncMatch.Groups["HostName"].Value.Trim(" .".ToCharArray());
				
				shareName = uncMatch.Groups["ShareName"].Value.Trim(@" \".ToCharArray());
				
				folderPath = uncMatch.Groups["FolderPath"].Value.Trim(@" \".ToCharArray());
			}
			else
			{
				Regex urlRegex = new Regex(@"^(?<Protocol>afp|smb|http|https)://(?<HostName>[^/]+)/(?<ShareName>[^/]+)/?(?<FolderPath>.+)?$", RegexOptions.IgnoreCase);
				Match urlMatch = urlRegex.Match(address);

				if(false == urlMatch.Success)
				{
					return false;
				}

				protocol = urlMatch.Groups["Protocol"].Value.ToLower(CultureInfo.InvariantCulture).Trim();
				
				hostName = urlMatch.Groups["HostName"].Value.Trim(" .".ToCharArray());
				
				shareName = urlMatch.Groups["ShareName"].Value.Trim(" /".ToCharArray());
				
				folderPath = urlMatch.Groups["FolderPath"].Value.Trim(" /".ToCharArray());
			}
			
			// Success needs a non-empty host and share after trimming. The out values are still
			// filled in when this returns false.
			return (false == string.IsNullOrEmpty(hostName)) && (false == string.IsNullOrEmpty(shareName));
		}

		/// <summary>
		/// Joins the updating address components up and returns the string
		/// representation.
		/// </summary>
		/// <param name="protocol">
		/// A string containing a protocol, or null.
		/// </param>
		/// <param name="hostName">
		/// A string containing a hostName.
		/// </param>
		/// <param name="shareName">
		/// A string containing a shareName.
		/// </param>
		/// <param name="folderPath">
		/// A string containing a folderPath.
		/// </param>
		/// <remarks>
		/// NOTE: The folder path will have no leading and no trailing slash when
		/// returned, eg 'protocol/hostName/shareName/folderPath'.
		/// NOTE: null is returned if the protocol is not a recognised protocol.
		/// </remarks>
		public static string JoinUpdatingAddress(string protocol, string hostName, string shareName, string folderPath)
		{
			Contract.Requires(!string.IsNullOrEmpty(hostName));
			Contract.Requires(null != shareName);
			Contract.Requires(null != folderPath);

			string address = null;
			// Both null and empty protocols produce a UNC. A folder path is only appended when
			// there is a share, so a path with no share is dropped.
			if(string.IsNullOrEmpty(protocol))
			{
				address = @"\\" + hostName.Trim(" \\.".ToCharArray());
				if(shareName.Length > 0)
				{
					address += @"\" + shareName.Trim(@" \".ToCharArray());
					if(folderPath.Length > 0)
					{
						address += @"\" + folderPath.Replace('/', '\\').Trim(@" \".ToCharArray());
					}
				}
			}
			// Is it a protocol we'd recognise?
			else if(new List<string>(new string[] { "afp", "smb", "http", "https" }).Contains(protocol.ToLower(CultureInfo.InvariantCulture)))
			{
				address = string.Format("{0}://{1}", protocol.ToLower(CultureInfo.InvariantCulture), hostName.Trim(" ./".ToCharArray()));
				if(shareName.Length > 0)
				{
					address += "/" + shareName.Trim(" /".ToCharArray());
					if(folderPath.Length > 0)
					{
						address += "/" + folderPath.Trim(" /".ToCharArray());
					}
				}
			}
			return address;
		}

		/// <summary>
		/// Works out the host name from a given address.
		/// </summary>
		/// <param name="address">
		/// A string containing an UNC path, eg an absolute path to
		/// a 9x cid on an updating server.
		/// </param>
		/// <param name="hostName">
		/// A string containing the host name, or null.
		/// </param>
		public static bool GetHostNameFromUncAddress(string address, out string hostName)
		{
			// Despite its name, this method accepts URL addresses as well as UNCs, because it uses
			// the same splitter.
			Contract.Requires(!string.IsNullOrEmpty(address));

			hostName = null;
			
			string unused1 = null;
			string unused2 = null;
			string unused3 = null;

			if(!SplitUpdatingAddress(address, out unused1, out hostName, out unused2, out unused3))
			{
				return false;
			}

			Contract.Ensures(false == string.IsNullOrEmpty(hostName));
			
			return true;
		}

		/// <summary>
		/// Determines if the address refers to Evtenia's ABS satellites.
		/// </summary>
		/// <param name="address">
		/// An address, eg 'http://a/es5/products/b/CID~c.cid'.
		/// </param>
		public static bool IsEvteniaDatabankAddress(string address)
		{
			// Matches only http or https addresses whose host has at least one label in front of
			// the evtenia.com or evtenia.co.uk domain, followed by a path. The bare domain is not
			// matched.
			Regex regex = new Regex(@"^http(?:s)?://(?:[^\.]+\.)+evtenia\.co(?:m|\.uk)/.+", RegexOptions.IgnoreCase);
			return (regex.Match(address).Success);
		}

	}
}
