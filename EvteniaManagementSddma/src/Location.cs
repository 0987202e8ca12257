/*
 * Models an update location: a named address with a type and a publisher identity tag. It also
 * holds the static rules for finding an address's protocol, deciding whether an address is
 * acceptable, and telling whether two addresses point at the same place. The factory methods build
 * the predefined source location and the default and self-update target locations for a server.
 * The Name and Address setters keep the default source's name and its fixed address tied together,
 * and IsDefaultSource relies on that link. AreSameAddress builds on DeduceProtocolFromAddress, and
 * Protocol, IsValid and HasSameAddress all read the stored address through these helpers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Evtenia.Management.BusinessRules;

namespace Evtenia.Management.Sddma
{
    public class Location : DomainObject, ILocation
    {
		public const string DefaultSourceName = "Evtenia";
		public const string DefaultSourceAddress = "EVTENIA";
		public const string DefaultTargetName = "Default";
		public const string SelfUpdateTargetName = "SelfUpdate";
		/// <summary>
		/// The self-update target sits under the machine-wide common application data folder,
		/// resolved once when this static field is initialized.
		/// </summary>
		public static readonly string SelfUpdateTargetAddress = 
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
						 @"Evtenia\Evtenia Endpoint Management\5.2\Updates\Secure");
        public const LocationProtocol DefaultSourceProtocol = LocationProtocol.Http;
		/// <summary>
		/// Format of a server's default target share; {0} receives the server name.
		/// </summary>
		public const string DefaultTargetAddressFormat = @"\\{0}\EvteniaUpdate";

        public Location(string name, string description, string address, LocationType type, string publisherIdentityTag)
        {
            Name = name;
            Description = description;
            Type = type;
            PublisherIdentityTag = publisherIdentityTag;

            // The address is assigned after Name, so it overwrites the address that the Name
            // setter forces for "Evtenia". Here it only has its scheme lowercased; the
            // IsAcceptableAddress check made by the Address setter is not applied.
            this.address = NormalizeAddressProtocol(address);
        }

        public static Location CreateDefaultSourceLocation()
        {
            // The predefined source has an empty description and an empty publisher identity tag.
            return new Location(DefaultSourceName, "", DefaultSourceAddress, LocationType.Predefined, "");
        }

        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
		public static Location CreateDefaultTargetLocation(IServer server)
        {
            Contract.Requires(server != null);
            Contract.Requires(!string.IsNullOrEmpty(server.Name));
            Contract.Requires(!string.IsNullOrEmpty(server.IdentityTag));

            // For a server named "srv1" this gives \\srv1\EvteniaUpdate.
            var address = string.Format(CultureInfo.InvariantCulture, DefaultTargetAddressFormat, server.Name);
            // The default target takes its publisher identity tag from the server it belongs to.
            return new Location(DefaultTargetName, "", address, LocationType.Predefined, server.IdentityTag);
        }

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
		public static Location CreateSelfUpdateTargetLocation(IServer server)
		{
			Contract.Requires(server != null);
			Contract.Requires(!string.IsNullOrEmpty(server.Name));
			Contract.Requires(!string.IsNullOrEmpty(server.IdentityTag));

			// Every server's self-update target gets the same local address, told apart only by
			// the server's identity tag; the server name is required but not used.
			var address = SelfUpdateTargetAddress;
			return new Location(SelfUpdateTargetName, "", address, LocationType.Predefined, server.IdentityTag);
		}

        public static LocationProtocol DeduceProtocolFromAddress(string address)
        {
            // "EVTENIA" in any letter case is not a URI but counts as Http, so the default source
            // never reaches URI parsing.
            if (0 == string.Compare(address, DefaultSourceAddress, ignoreCase: true, culture: CultureInfo.InvariantCulture))
            {
                return LocationProtocol.Http;
            }

            try
            {
                // Anything that is not an absolute URI, such as a bare host name or a relative
                // path, throws UriFormatException here and ends as Unknown.
                Uri uri = new Uri(address, UriKind.Absolute);
                Contract.Assert(uri != null);

                if (!uri.IsAbsoluteUri || !string.IsNullOrEmpty(uri.UserInfo) ||
					uri.OriginalString.StartsWith(uri.Scheme + @"://@"))
                {
                    return LocationProtocol.Unknown;
				}

                // A local path such as C:\Updates parses as a non-UNC file URI and gives File,
                // while \\srv1\EvteniaUpdate gives Unc; schemes other than file, http and https
                // fall through to Unknown.
                if (uri.Scheme == Uri.UriSchemeFile)
                {
                    return uri.IsUnc ? LocationProtocol.Unc : LocationProtocol.File;
                }
                if (uri.Scheme == Uri.UriSchemeHttp)
                {
                    return LocationProtocol.Http;
                }
                if (uri.Scheme == Uri.UriSchemeHttps)
                {
                    return LocationProtocol.Https;
                }
            }
            catch (UriFormatException)
            {}

            return LocationProtocol.Unknown;
        }

        public static string NormalizeAddressProtocol(string address)
        {
            var r = new Regex(@"^[^:]+://", RegexOptions.Compiled | RegexOptions.CultureInvariant);
            return r.Replace(address,
				match => match.Groups[0].Value.ToLower(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Returns true only when the address is non-empty, has a known protocol and passes the
        /// character and path-segment checks below.
        /// </summary>
        public static bool IsAcceptableAddress(string value)
        {
			if (string.IsNullOrEmpty(value)) return false;

            var protocol = DeduceProtocolFromAddress(value);
			if (protocol == LocationProtocol.Unknown) return false;

            if (protocol == LocationProtocol.File || 
				protocol == LocationProtocol.Unc)
            {
                // Splitting on the invalid path characters yields more than one piece exactly when
                // at least one such character is present; this test runs for file and UNC
                // addresses only.
                if (value.Split(Path.GetInvalidPathChars()).Length > 1)
                {
                    return false;
                }
            }
            var characters = new List<char>(value.ToCharArray());
            // Every protocol is then refused for control characters, '|', '<' or '>', for "." or
            // ".." segments inside or at the end, and for a trailing ':' or '&' after trimming;
            // for example \\srv1\share\..\other fails.
            if (characters.Exists(match => char.IsControl(match) || match == '|' || match == '>' || match == '<') ||
                value.Contains(@"/../") || value.Contains(@"\..\") ||
                value.Contains(@"/./") || value.Contains(@"\.\") ||
                value.Trim().EndsWith(@"\.") || value.Trim().EndsWith(@"/.") ||
                value.Trim().EndsWith(@"\..") || value.Trim().EndsWith(@"/..") ||
                value.Trim().EndsWith(@":") || value.Trim().EndsWith(@"&"))
            {
                return false;
            }

            return true;
        }

        public string Name
        {
            get
            {
                Contract.Ensures(name != null);
				return name;
            }
            set
            {
                Contract.Requires(value != null);

                // Names matching "Evtenia" or "Default" in any case are stored with canonical
                // casing, so the exact comparisons in IsDefaultSource and IsDefaultTarget succeed.
                if (0 == string.Compare(DefaultSourceName, value, true, CultureInfo.InvariantCulture))
                    name = DefaultSourceName;
                else if (0 == string.Compare(DefaultTargetName, value, true, CultureInfo.InvariantCulture))
                    name = DefaultTargetName;
                else name = value;

                if (name == DefaultSourceName)
                {
                    address = DefaultSourceAddress; // only Evtenia location is hardcoded 
												    // because it can be offline
                }
            }
        }

        public string Description
        {
            get
            {
                Contract.Ensures(description != null);
				return description;
            }
            set
            {
                Contract.Requires(value != null);
                description = value;
            }
        }

        public static bool IsDefaultSourceAddress(string address)
        {
            Contract.Requires(!string.IsNullOrEmpty(address));
            return AreSameAddress(address, DefaultSourceAddress);
        }
        
        public static bool IsDefaultTargetAddressOfHost(string address, string hostName)
        {
            Contract.Requires(!string.IsNullOrEmpty(address));
            Contract.Requires(!string.IsNullOrEmpty(hostName));

            // Matches only \\host\EvteniaUpdate with an optional trailing backslash; the host part
            // is then compared with Server.AreSameHostName rather than as plain text.
            Match match = Regex.Match(address, @"^\\\\([^\\]+)\\EvteniaUpdate[\\]?$",
				RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
            if (match.Success && Server.AreSameHostName(match.Groups[1].Value, hostName))
            {
                return true;
            }
            return false;
        }

        public string Address
        {
            get
            {
                Contract.Ensures(!string.IsNullOrEmpty(address));
                return address;
            }
            set
            {
                Contract.Requires(!string.IsNullOrEmpty(value));

                // Unacceptable addresses are rejected with ArgumentException; unlike the
                // constructor, this path does not lowercase the scheme.
                if(!IsAcceptableAddress(value))
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The value {0} is not an acceptable location address.", value), "value");
                }

                // Any casing of "EVTENIA" is stored as "EVTENIA", and the name then becomes
                // "Evtenia", the reverse of the link made by the Name setter.
                if (0 == string.Compare(DefaultSourceAddress, value, true, CultureInfo.InvariantCulture))
                    address = DefaultSourceAddress;
				else address = value;
                if (address == DefaultSourceAddress)
                {
                    name = DefaultSourceName; // only Evtenia location is hardcoded 
                                              // because it can be offline
                }
            }
        }

        public LocationProtocol Protocol
        {
            get
            {
                // Derived on each read from the stored address, so it always follows Address.
                return DeduceProtocolFromAddress(Address);
            }
        }

        public LocationType Type
        {
            get
            {
                Contract.Ensures(type != LocationType.Unknown);
                return type;
            }
            set
            {
                Contract.Requires(value != LocationType.Unknown);
                type = value;
            }
        }

        public string PublisherIdentityTag
        {
            get
            {
                Contract.Ensures(publisherIdentityTag != null);
				return publisherIdentityTag;
            }
            set
            {
                Contract.Requires(value != null);
                publisherIdentityTag = value;
            }
        }

        public bool IsDefaultSource
        {
            get
            {
                // Detection goes by name alone; the assertions state that the setters have kept
                // the fixed address and the predefined type with that name.
                if (Name == DefaultSourceName)
                {
                    Contract.Assert(Address == DefaultSourceAddress);
                    Contract.Assert(Type == LocationType.Predefined);
                    return true;
                }
                return false;
            }
        }

        public bool IsDefaultTarget
        {
            get
            {
                // The default target is recognised by name only, since its address varies with the
                // server.
                if (Name == DefaultTargetName)
                {
                    Contract.Assert(Type == LocationType.Predefined);
                    return true;
                }
                return false;
            }
        }

        public static bool AreSameAddress(string first, string second)
        {
            Contract.Requires(first != null);
            Contract.Requires(second != null);

            // Text equal ignoring case matches at once, so two empty strings count as the same
            // address.
            if (0 == string.Compare(first, second, StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }

            if (string.IsNullOrEmpty(first) || string.IsNullOrEmpty(second))
            {
                return false;
            }
            // The default source is not a URI and matches only itself; "evtenia" against "EVTENIA"
            // was already matched by the case-insensitive comparison above.
            if (first == DefaultSourceAddress || second == DefaultSourceAddress)
            {
                return (first == DefaultSourceAddress && second == DefaultSourceAddress);
            }
            if (DeduceProtocolFromAddress(first) != DeduceProtocolFromAddress(second))
            {
                return false;
            }

            Uri firstUri = null;
            Uri secondUri = null;

            try
            {
                firstUri = new Uri(first);
                secondUri = new Uri(second);
            }
            catch (UriFormatException)
            {
                return false;
            }

            // Hosts are compared with Server.AreSameHostName on the escaped host text, not as part
            // of the URI comparison.
            string firstHost = firstUri.GetComponents(UriComponents.Host, UriFormat.UriEscaped);
            string secondHost = secondUri.GetComponents(UriComponents.Host, UriFormat.UriEscaped);
            if (!Server.AreSameHostName(firstHost, secondHost))
            {
                return false;
            }

            if (0 != Uri.Compare(firstUri, secondUri, 
								 UriComponents.Scheme | UriComponents.StrongPort, 
								 UriFormat.UriEscaped, StringComparison.CurrentCultureIgnoreCase))
                {
                    return false;
                }

            List<string> firstSegments = 
				new List<string>(firstUri.Segments).ConvertAll<string>(
					match => match.TrimEnd("/".ToCharArray()));
            firstSegments.RemoveAll(match => match.Length == 0);    // remove blanks
                                                                    
            List<string> secondSegments = 
				new List<string>(secondUri.Segments).ConvertAll<string>(
					match => match.TrimEnd("/".ToCharArray()));
            secondSegments.RemoveAll(match => match.Length == 0);

            if (firstSegments.Count != secondSegments.Count)
            {
                return false;
            }
            for (int i = 0; i < firstSegments.Count; i++)
            {
                if (0 != string.Compare(firstSegments[i], secondSegments[i], StringComparison.CurrentCultureIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public bool HasSameAddress(ILocation otherArg)
        {
            Contract.Requires(otherArg != null);
            // Goes through AreSameAddress, so the host, port and path rules apply rather than
            // plain text equality.
            return AreSameAddress(Address, otherArg.Address);
        }

        public override Hash GetObjectHash()
        {
            // The type enters the hash as its integer value, alongside every other stored field.
            return Hasher.Create()
				.With(name)
                .With(description)
                .With(address)
                .With((int)type)
                .With(publisherIdentityTag)
                .Digest();
        }

        public override bool IsValid(IList<IBusinessRule> brokenRules)
        {
            IBusinessRule rule;
			// The default source and the default target skip the well-formed HTTP check, and
			// non-HTTP protocols get no check here at all.
			if ((Protocol == LocationProtocol.Http || Protocol == LocationProtocol.Https) &&
				!IsDefaultSource && !IsDefaultTarget)    // only check http syntax on non-default locations
			{
				rule = new HttpAddressMustBeWellFormed("address", this, () => address); // strict http syntax
				if (rule.IsBroken)
				{
					brokenRules.Add(rule);
				}
			}
            // The result counts every entry in brokenRules, so entries already in the list before
            // the call make this return false.
            return brokenRules.Count == 0;
        }

        private string name;
        private string description;
        private string address;
        /// <summary>
        /// Starts as Unknown until the constructor sets it through Type, whose accessors are
        /// contracted against Unknown.
        /// </summary>
        private LocationType type = LocationType.Unknown;
        private string publisherIdentityTag;
    }
}
