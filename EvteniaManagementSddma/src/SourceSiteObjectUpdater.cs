/*
 * Maps a source site between its parsed form and the domain SourceSite. In the parsed form the
 * location is a UNC, HTTP or custom item. In the domain form the location comes from an
 * ILocationRepository, looked up by address. Reading resolves the URI through the repository, and
 * can add an unknown address when the updater was built with addMissingLocationsSilently. Writing
 * deduces the protocol from the stored address and emits the matching item type; it includes
 * credentials and a proxy only when their user name or address is non-empty. The
 * ILocationSpecification overloads cast to SourceSite and delegate to the typed methods.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using log4net;
using Evtenia.Management.DomainInfrastructure;
using DomainSourceSite=Evtenia.Management.Sddma.SourceSite;

using ParsedSourceSite=Evtenia.Management.Protocol.Parser.SourceSite;
using ParsedLocation=Evtenia.Management.Protocol.Parser.Path;
using ParsedInternetLocation=Evtenia.Management.Protocol.Parser.Http;
using ParsedFileLocation=Evtenia.Management.Protocol.Parser.Custom;
using ParsedUncLocation=Evtenia.Management.Protocol.Parser.Unc;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// SourceSiteの更新処理
    /// </summary>
    [CLSCompliant(false)]
    public class SourceSiteObjectUpdater:
        IObjectUpdater<DomainSourceSite, ParsedSourceSite>,
        IObjectUpdater<ILocationSpecification, ParsedSourceSite>
    {
        /// <summary>
        /// Used for every lookup; UpdateObjectFromData may also add locations to it.
        /// </summary>
        private readonly ILocationRepository locationRepository;
        /// <summary>
        /// When true, a failed lookup for a non-default address creates and stores a user-defined
        /// location instead of rethrowing.
        /// </summary>
        private readonly bool addMissingLocationsSilently;

        private static readonly ILog log = LogManager.GetLogger(typeof(SourceSiteObjectUpdater));

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="locationRepository">ユーザーロケーションリポジトリ</param>
        /// <param name="addMissingLocationsSilently">ロケーションが不足している場合の追加</param>
        public SourceSiteObjectUpdater(ILocationRepository locationRepository, bool addMissingLocationsSilently)
        {
            Contract.Requires(locationRepository != null);
            this.locationRepository = locationRepository;
            this.addMissingLocationsSilently = addMissingLocationsSilently;
        }

        /// <summary>
        /// Set the value of the domain object based on the parsed data.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public void UpdateObjectFromData(DomainSourceSite domainObject, ParsedSourceSite data)
        {
            Contract.Requires(domainObject != null); 
            Contract.Requires(data != null); 
            Contract.Requires(data.Item != null);

            // Item is tested against the three parsed location types, in the order UNC, HTTP,
            // custom. An item of any other type leaves parsedUri empty and fails the assertion
            // below.
            ParsedUncLocation uncLoc = data.Item as ParsedUncLocation;
            ParsedInternetLocation httpLoc = data.Item as ParsedInternetLocation;
            ParsedFileLocation fileLoc = data.Item as ParsedFileLocation;

            string parsedUri = ""; // the URI from the parser
            ProxySpecification parsedProxySpec = null;
            Credentials parsedCredentials = null; // source point login credentials

            if (uncLoc != null)
            {
                Contract.Assert(!String.IsNullOrEmpty(uncLoc.uri)); 
                parsedUri = uncLoc.uri;
                // A missing user or password becomes an empty string, so a UNC location always
                // yields credentials, which may be empty.
                parsedCredentials = new Credentials(uncLoc.user ?? "", uncLoc.password ?? "");
            }
            else if (httpLoc != null)
            {
                Contract.Assert(!String.IsNullOrEmpty(httpLoc.uri)); 
                parsedUri = httpLoc.uri;
                // A proxy is built only when a proxyserver node exists with a non-empty address.
                // Otherwise parsedProxySpec stays null and UseProxy is set to false below.
                if (httpLoc.proxyserver != null && !String.IsNullOrEmpty(httpLoc.proxyserver.address))
                {
                    parsedProxySpec = new ProxySpecification(
                        httpLoc.proxyserver.address,
                        httpLoc.proxyserver.port,
                        new Credentials(httpLoc.proxyserver.user ?? "", httpLoc.proxyserver.password ?? ""));
                }
                parsedCredentials = new Credentials(httpLoc.user ?? "", httpLoc.password ?? "");
            }
            else if (fileLoc != null)
            {
                Contract.Assert(!String.IsNullOrEmpty(fileLoc.uri)); 
                // Custom locations carry no credentials or proxy, so the defaults below apply to
                // them.
                parsedUri = fileLoc.uri;
            }

            Contract.Assert(!String.IsNullOrEmpty(parsedUri));

            ILocation location = null;
            try
            {
                // Only SECException is handled below; any other exception from the lookup
                // propagates.
                location = locationRepository.GetByAddress(parsedUri);
            }
            // catch this, adding a location if allowed to do so silently
            catch (SECException ex)
            {
                if (!addMissingLocationsSilently) throw;

                // Default source addresses are never added silently. For them the exception is
                // rethrown, just as when silent adding is off.
                if (Location.IsDefaultSourceAddress(parsedUri)) throw;

                // The new location has only its address and the UserDefined type; its other fields
                // are empty strings. It is stored before use, so later lookups of the same address
                // find it.
                location = new Location("", "", parsedUri, LocationType.UserDefined, "");
                locationRepository.Add(location);
                log.WarnFormat("Silently added missing location, address {0}{1}", parsedUri, ex);
            }

            Contract.Assert(location != null); 
            domainObject.Location = location;
            // Custom locations end up with default credentials.
            domainObject.Credentials = parsedCredentials ?? Credentials.CreateDefault();

            domainObject.ProxySpecification = parsedProxySpec ?? ProxySpecification.CreateDefault();
            // UseProxy is true only when a proxy was parsed. Otherwise the default proxy
            // specification is stored with UseProxy false.
            domainObject.UseProxy = parsedProxySpec != null;

            domainObject.SiteId = data.id;
        }

        /// <summary>
        /// Update the parsed data according to the values in the domain object.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public void UpdateDataFromObject(ParsedSourceSite data, DomainSourceSite domainObject)
        {
            Contract.Requires(domainObject != null); 
            Contract.Requires(domainObject.Location != null); 
            Contract.Requires(!String.IsNullOrEmpty(domainObject.Location.Address));

            string uri = domainObject.Location.Address;
            // The item type is chosen from the address string itself, not from the type the site
            // was originally parsed from.
            LocationProtocol protocol = Location.DeduceProtocolFromAddress(uri);
            
            switch (protocol)
            {
                case LocationProtocol.File:
                    data.Item = new ParsedFileLocation { uri = uri };
                    break;

                case LocationProtocol.Http:
                case LocationProtocol.Https:
                    var httpLoc = new ParsedInternetLocation { uri = uri };

                    // An empty user name means no credentials are written. Reading the site back
                    // then turns the missing fields into empty credentials.
                    if (domainObject.Credentials.UserName.Length > 0)
                    {
                        httpLoc.user = domainObject.Credentials.UserName;
                        httpLoc.password = domainObject.Credentials.Password;
                    }

                    // A proxy is written only when UseProxy is set and the address is non-empty,
                    // so a stored default proxy with UseProxy false is omitted.
                    if (domainObject.UseProxy && domainObject.ProxySpecification.Address.Length > 0)
                    {
                        httpLoc.proxyserver = new Evtenia.Management.Protocol.Parser.ProxyServer();
                        httpLoc.proxyserver.address = domainObject.ProxySpecification.Address;
                        httpLoc.proxyserver.port = domainObject.ProxySpecification.Port;

                        if (domainObject.ProxySpecification.Credentials.UserName.Length > 0)
                        {
                            httpLoc.proxyserver.user = domainObject.ProxySpecification.Credentials.UserName;
                            httpLoc.proxyserver.password = domainObject.ProxySpecification.Credentials.Password;
                        }
                    }
                    data.Item = httpLoc;
                    break;

                case LocationProtocol.Unc:
                    ParsedUncLocation uncLoc = new ParsedUncLocation { uri = uri };

                    if (domainObject.Credentials.UserName.Length > 0)
                    {
                        uncLoc.user = domainObject.Credentials.UserName;
                        uncLoc.password = domainObject.Credentials.Password;
                    }
                    data.Item = uncLoc;
                    break;

                default:
                    // For any other protocol this asserts, and data.Item keeps its previous value.
                    Contract.Assert(false, "Unexpected location protocol encountered.");
                    break;
            }

            // The site id is written for every protocol, including the default branch.
            data.id = domainObject.SiteId;
        }

        /// <summary>
        /// Set the value of the domain object based on the parsed data.
        /// </summary>
        public void UpdateObjectFromData(ILocationSpecification domainObject, ParsedSourceSite data)
        {
            Contract.Requires(data != null); 
            Contract.Requires(domainObject != null);

            // These overloads accept any ILocationSpecification but require a SourceSite. Any
            // other implementation makes the cast yield null, which fails the requirement.
            DomainSourceSite sourceSite = domainObject as DomainSourceSite;
            Contract.Requires(sourceSite != null);

            UpdateObjectFromData(sourceSite, data);
        }

        /// <summary>
        /// Update the parsed data according to the values in the domain object.
        /// </summary>
        public void UpdateDataFromObject(ParsedSourceSite data, ILocationSpecification domainObject)
        {
            Contract.Requires(data != null); 
            Contract.Requires(domainObject != null);

            DomainSourceSite sourceSite = domainObject as DomainSourceSite;
            Contract.Requires(sourceSite != null);

            UpdateDataFromObject(data, sourceSite);
        }
    }
}
