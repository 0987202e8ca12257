/*
 * Holds an HTTP proxy address, port and credentials as a value object whose hash covers those
 * three values, and validates them through two business rules built at construction. The first
 * constructor normalizes raw input: it forces an http scheme onto a bare host and substitutes
 * default credentials for null, while the copy constructor takes another specification's values as
 * given. An empty address with port zero, which CreateDefault produces, counts as no proxy at all
 * and passes validation without running the rules.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Evtenia.Management.Sddma
{
    using Evtenia.Management.BusinessRules;

    /// <summary>
    /// Encapsulates a set of properties that specify an http proxy server.
    /// </summary>
    public class ProxySpecification : ValueObject, IProxySpecification
    {
        private string address;
        private int port;
        private readonly ICredentials credentials;
        private List<IBusinessRule> businessRules;

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public ProxySpecification( string address, int port, ICredentials credentials )
        {
            // Assigning through the property applies the setter's non-null contract to the
            // normalized address before the scheme check below runs.
            Address = Location.NormalizeAddressProtocol( address );
            this.port = port;

            // The business rules will enforce
            // a deeper check on the values in credentials.
            this.credentials = credentials;

            if ( this.address == null )
            {
                this.address = string.Empty;
            }
            else if ( this.address.Length > 0 )
            {
                if ( !this.address.StartsWith( Uri.UriSchemeHttp + "://" )
                    && !this.address.StartsWith( Uri.UriSchemeHttps + "://" )
                )
                {
                    this.address = Uri.UriSchemeHttp + "://" + this.address;
                }
            }

            // Null credentials fall back to the defaults, which keeps the non-null guarantee of
            // the Credentials getter.
            if (this.credentials == null)
                this.credentials = Evtenia.Management.Sddma.Credentials.CreateDefault();

            SetupBusinessRules();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        [SuppressMessage( "Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods" )]
        public ProxySpecification(IProxySpecification other)
        {
            Contract.Requires(other != null);
            Contract.Requires(other.Address != null);
            Contract.Requires(other.Credentials != null);

            // Values are copied exactly as the other specification holds them; no normalization or
            // scheme prefixing happens on this path.
            address = other.Address;
            port = other.Port;
            credentials = other.Credentials;

            SetupBusinessRules();
        }

        /// <summary>
        /// Create a default proxy specification
        /// </summary>
        public static ProxySpecification CreateDefault()
        {
            return new ProxySpecification(string.Empty, 0, Evtenia.Management.Sddma.Credentials.CreateDefault());
        }

        private void SetupBusinessRules()
        {
            businessRules = new List<IBusinessRule>();
            // The delegates read the fields each time a rule is checked, so later changes through
            // the Address and Port setters are validated without rebuilding the rules.
            businessRules.Add( new HttpAddressMustBeWellFormed( "address", this, delegate() { return address; } ) );
            businessRules.Add( new PortNumberMustBeWithinRange( "port", this, delegate() { return port; } ) );
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Get and set the proxy address.
        /// </summary>
        public string Address
        {
            get
            {
                Contract.Ensures(address != null);

                return address;
            }

            set
            {
                Contract.Requires(value != null);

                address = value;
            }
        }

        /// <summary>
        /// Get and set proxy port number.
        /// </summary>
        public int Port
        {
            get
            {
                return port;
            }

            set
            {
                port = value;
            }
        }

        /// <summary>
        /// Get the credential information for accessing the proxy
        /// server if it requires authentication.
        /// </summary>
        public ICredentials Credentials
        {
            get
            {
                Contract.Ensures(credentials != null);

                return credentials;
            }
        }

        #endregion

        #region ValueObject Overrides

        /// <inheritdoc/>
        public override Hash GetObjectHash()
        {
            // The business rules are left out of the hash, so two specifications with equal
            // address, port and credentials hash alike.
            return Hasher.Create()
                .With(address)
                .With(port)
                .With(credentials)
                .Digest();
        }

        /// <inheritdoc/>
        public override IList<IBusinessRule> BusinessRules
        {
            get
            {
                Contract.Ensures(businessRules != null);

                return businessRules;
            }
        }

        /// <inheritdoc/>
        public override bool IsValid(IList<IBusinessRule> brokenRules)
        {
            // An empty address together with port 0 means no proxy is configured; that pair is
            // accepted and brokenRules is left untouched, while an empty address with a non-zero
            // port, or any other combination, goes through the rules.
            if (Address.Length == 0 && port == 0)
            {
                return true;
            }
            else return base.IsValid(brokenRules);
        }

        #endregion
    }
}
