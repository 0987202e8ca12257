/*
 * Base for value objects that pair a location with the credentials and proxy settings used to
 * reach it, plus a generated site id. The full constructor replaces missing credentials or proxy
 * settings with defaults, so the getters' non-null contracts hold after it runs. Validation checks
 * the location first and looks at the proxy settings only when UseProxy is set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Evtenia.Management.Sddma
{
    public abstract class LocationSpecification : ValueObject, ILocationSpecification
    {
        /// <summary>
        /// Sets nothing, so every field, siteId included, stays null until its setter is called.
        /// </summary>
        protected LocationSpecification()
        {}

        protected LocationSpecification(ILocation location,
                                     ICredentials credentials,
                                     IProxySpecification proxySpecification,
                                     bool useProxy)
        {
            Contract.Requires(location != null);

            this.location = location;
            this.credentials = credentials;
            this.proxySpecification = proxySpecification;
            this.useProxy = useProxy;

            // Null credentials and null proxy settings are replaced by the defaults from the
            // Credentials and ProxySpecification types, so callers may pass null for either.
            if (this.credentials == null)
                this.credentials = Evtenia.Management.Sddma.Credentials.CreateDefault();
            if (this.proxySpecification == null)
                this.proxySpecification = Evtenia.Management.Sddma.ProxySpecification.CreateDefault();

            // Each instance gets a fresh GUID string, so two specifications built from the same
            // location differ in SiteId and in their hash.
            siteId = Guid.NewGuid().ToString();
        }

        public string SiteId
        {
            get
            {
                Contract.Ensures(!string.IsNullOrEmpty(siteId));
                return siteId;
            }
            set
            {
                Contract.Requires(!string.IsNullOrEmpty(value));
                siteId = value;
            }
        }

        public ILocation Location
        {
            get
            {
                Contract.Ensures(location != null);
                return location;
            }
            set
            {
                Contract.Requires(value != null);
                location = value;
            }
        }

        public ICredentials Credentials
        {
            get
            {
                Contract.Ensures(credentials != null);
                return credentials;
            }
            set
            {
                Contract.Requires(value != null);
                credentials = value;
            }
        }

        public IProxySpecification ProxySpecification
        {
            get
            {
                Contract.Ensures(proxySpecification != null);
                return proxySpecification;
            }
            set
            {
                Contract.Requires(value != null);
                proxySpecification = value;
            }
        }

        public bool UseProxy
        {
            get
            {
                return useProxy;
            }
            set
            {
                useProxy = value;
            }
        }

        public override Hash GetObjectHash()
        {
            // The site id is hashed along with the settings, so it takes part in the digest.
            return Hasher.Create()
                .With(siteId)
                .With(location)
                .With(proxySpecification)
                .With(credentials)
                .With(useProxy)
                .Digest();
        }

        public override bool IsValid(IList<IBusinessRule> brokenRules)
        {
            // A failing location ends validation at once, so no proxy rules are collected in that
            // case.
            if (!location.IsValid(brokenRules))
                return false;
            // Proxy settings are validated only when they are in use.
            if (useProxy)
                return proxySpecification.IsValid(brokenRules);
            return true;
        }

        String siteId;
        ILocation location;
        IProxySpecification proxySpecification;
        ICredentials credentials;
        bool useProxy;
    }
}
