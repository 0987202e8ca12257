#define CODE_ANALYSIS

using System;
using Evtenia.Management;
using Evtenia.Management.Protocol.Parser;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Product release value object.
    /// </summary>
    public class ProductRelease : ValueObject, IProductRelease, ICloneable
    {
        /// <summary>
        /// Creates a new product release.
        /// </summary>
        /// <param name="line">Product line Id</param>
        /// <param name="baseVersion">Product base version</param>
        /// <param name="version">Specified product version</param>
        /// <param name="type">Product release type</param>
        /// <param name="id">The product release Id</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public ProductRelease(string line, string baseVersion, string version, ProductReleaseType type, string id)
        {
            // Every release needs a product line. The Line getter relies on it being non-empty.
            Contract.Requires(!String.IsNullOrEmpty(line));
            // Only Generic releases may omit the version. An Absolute release must name one, and
            // the Version getter repeats this rule as its postcondition.
            Contract.Requires(type == ProductReleaseType.Generic || !String.IsNullOrEmpty(version));

            this.line = line;
            this.baseVersion = baseVersion;
            this.versionSpecifier = version;
            this.type = type;
            // Only an empty id gets a fresh Guid. A null id is stored as given, and the
            // ProductReleaseId getter's postcondition expects it to be non-empty.
            if (id == String.Empty)
            {
                this.productReleaseId = Guid.NewGuid().ToString();
            }
            else
            {
                this.productReleaseId = id;
            }
        }

        /// <summary>
        /// Creates a new product release.
        /// </summary>
        /// <param name="line">Product line Id</param>
        /// <param name="baseVersion">Product base version</param>
        /// <param name="version">Specified product version</param>
        /// <param name="type">Product release type</param>
        public ProductRelease(string line, string baseVersion, string version, ProductReleaseType type)
            : this(line, baseVersion, version, type, String.Empty)
        {
        }

        /// <summary>
        /// Creates a new product release
        /// </summary>
        /// <param name="line">Product line Id</param>
        /// <param name="version">Specified product version</param>
        /// <remarks>Automatically assumes ProductReleaseType.Absolute</remarks>
        public ProductRelease(string line, string version)
            : this(line, null, version, ProductReleaseType.Absolute, String.Empty)
        {
        }

        /// <summary>
        /// Creates a new product release.
        /// </summary>
        /// <param name="line">Product line Id</param>
        /// <param name="baseVersion">Product base version</param>
        /// <param name="version">Specified product version</param>
        /// <remarks>Automatically assumes ProductReleaseType.Generic</remarks>
        public ProductRelease(string line, string baseVersion, string version)
            : this(line, baseVersion, version, ProductReleaseType.Generic, String.Empty)
        {
        }

        /// <summary>
        /// Creates a new product release
        /// </summary>
        /// <param name="line">Product line Id</param>
        /// <param name="baseVersion">Product base version</param>
        /// <param name="version">Specified product version</param>
        /// <param name="id">The product release Id</param>
        /// <remarks>Automatically assumes ProductReleaseType.Generic</remarks>
        public ProductRelease(string line, string baseVersion, string version, string id)
            : this(line, baseVersion, version, ProductReleaseType.Generic, id)
        {
        }
        
        /// <summary>
        /// Converts a parsed subscription into a product release.
        /// </summary>
        /// <param name="parsedSubscription">Parsed subscription to convert.</param>
        /// <returns>Converted product release.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", 
            MessageId = "0", Justification="Cannot resolve")]
        [CLSCompliant(false)]
        public static ProductRelease FromParsedSubscription(Subscription parsedSubscription)
        {
            Contract.Requires(parsedSubscription != null);

            ProductRelease productRelease = new ProductRelease(
                    parsedSubscription.productLine,
                    parsedSubscription.baseVersion,
                    parsedSubscription.version,
                    (ProductReleaseType)parsedSubscription.type
                );
            
            // The four-argument constructor has already assigned a Guid. This overwrites it with
            // the subscription's id, and the setter requires that id to be non-empty.
            productRelease.ProductReleaseId = parsedSubscription.id;
            
            Contract.Ensures(productRelease != null);
            return productRelease;
        }

        /// <summary>
        /// Converts product release into a parsed subscription
        /// </summary>
        /// <param name="subscription">The product release to convert</param>
        /// <returns>Converted subscription</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", 
            MessageId = "0", Justification="Cannot resolve")]
        [CLSCompliant(false)]
        public static Subscription ToParsedSubscription(IProductRelease subscription)
        {
            Contract.Requires(subscription != null);

            Subscription parsedSubscription = new Subscription();
            // Values are copied field by field, including a null base version. The type is copied
            // unchanged, so a round trip through FromParsedSubscription keeps the same type and
            // id.
            parsedSubscription.id = subscription.ProductReleaseId;
            parsedSubscription.productLine = subscription.Line;
            parsedSubscription.baseVersion = subscription.BaseVersion;
            parsedSubscription.version = subscription.Version;
            parsedSubscription.type = (Evtenia.Management.Protocol.Parser.ProductReleaseType)subscription.Type;

            Contract.Ensures(parsedSubscription != null);
            return parsedSubscription;
        }

        /// <summary>
        /// Compares two product releases to see if they are equivalent.
        /// </summary>
        /// <param name="subscription">First subscription to compare</param>
        /// <param name="parsedSubscription">Second subscription to compare</param>
        /// <returns>True if the two product releases are equivalent, otherwise false</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods",
            MessageId = "0", Justification="Cannot resolve")]
        [CLSCompliant(false)]
        public static bool AreEquivalentSubscriptions(IProductRelease subscription,
                                                      ProductReleaseSelector parsedSubscription)
        {
            Contract.Requires(subscription != null);
            Contract.Requires(parsedSubscription != null);

            Subscription convertedSubscription = ProductRelease.ToParsedSubscription(subscription);
            // Type is compared first, so a Generic release never matches an Absolute selector even
            // when line and versions agree. Unlike the IProductRelease overload, base version is
            // compared here for every type.
            if (convertedSubscription.type != parsedSubscription.type)
            {
                return false;
            }
            else if (convertedSubscription.productLine != parsedSubscription.productLine
                  || convertedSubscription.baseVersion != parsedSubscription.baseVersion
                  || convertedSubscription.version != parsedSubscription.version)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Compares two product releases to see if they are equivalent.
        /// </summary>
        /// <param name="first">First subscription to compare</param>
        /// <param name="second">Second subscription to compare</param>
        /// <returns>True if the two product releases are equivalent, otherwise false</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods",
            MessageId = "0", Justification="Cannot resolve")]
        public static bool AreEquivalentSubscriptions(IProductRelease first, IProductRelease second)
        {
            Contract.Requires(first != null);
            Contract.Requires(second != null);

            // Base version only counts when the first release is Generic. Two Absolute releases
            // that differ only in base version are equivalent. Ids are ignored here; the
            // identical-check adds them.
            return first.Line == second.Line &&
                first.Type == second.Type &&
                (first.Type == ProductReleaseType.Generic ? first.BaseVersion == second.BaseVersion : true)
                && first.Version == second.Version;
        }

        /// <summary>
        /// Compares two product releases to see if they are identical.
        /// </summary>
        /// <param name="subscription">First subscription to compare</param>
        /// <param name="parsedSubscription">Second subscription to compare</param>
        /// <returns>True if the two product releases are identical, otherwise false</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods",
            MessageId = "0", Justification="Cannot resolve")]
        [CLSCompliant(false)]
        public static bool AreIdenticalSubscriptions(IProductRelease subscription, Subscription parsedSubscription)
        {
            // The Subscription argument is passed to the overload that takes a
            // ProductReleaseSelector, so base version is compared for every type here. Neither
            // argument is null-checked before being dereferenced.
            return ProductRelease.AreEquivalentSubscriptions(subscription, parsedSubscription)
                && subscription.ProductReleaseId == parsedSubscription.id;
        }
        
        /// <summary>
        /// Compares two product releases to see if they are identical.
        /// </summary>
        /// <param name="first">First subscription to compare</param>
        /// <param name="second">Second subscription to compare</param>
        /// <returns>True if the two product releases are identical, otherwise false</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods",
            MessageId = "0", Justification="Cannot resolve")]
        [CLSCompliant(false)]
        public static bool AreIdenticalSubscriptions(IProductRelease first, IProductRelease second)
        {
            // Identical means equivalent plus an equal ProductReleaseId. Two releases built
            // separately without an id get different Guids, so they are never identical.
            return ProductRelease.AreEquivalentSubscriptions(first, second)
                && first.ProductReleaseId == second.ProductReleaseId;
        }
    
        /// <summary>
        /// The unique Id of a produce release.
        /// </summary>
        public string ProductReleaseId
        {
            get
            {
                Contract.Ensures(!String.IsNullOrEmpty(productReleaseId));
                return this.productReleaseId;
            }

            set
            {
                // The id may be reassigned after construction, but never to null or empty.
                Contract.Requires(!String.IsNullOrEmpty(value));
                this.productReleaseId = value;
            }
        }

        /// <summary>
        /// The product line that a particular product release belongs to.
        /// </summary>        
        public string Line
        {
            get
            {
                Contract.Ensures(!String.IsNullOrEmpty(this.line));
                return this.line;
            }
        }
        
        /// <summary>
        /// The particular version of the product release.
        /// </summary>
        public string Version
        {
            get
            {
                // A Generic release may return a null or empty version. Callers must not assume it
                // is set unless the type is Absolute.
                Contract.Ensures(this.type == ProductReleaseType.Generic ||
                    !String.IsNullOrEmpty(this.versionSpecifier));
                return this.versionSpecifier;
            }
        }
        
        /// <summary>
        /// The base version used in conjunction with the version to 
        /// specify a particular release in a product line.
        /// </summary>
        public string BaseVersion
        {
            get
            {
                // This may be null. The two-argument constructor always leaves it null for
                // Absolute releases.
                return this.baseVersion;
            }
        }
        
        /// <summary>
        /// The type of product release.
        /// </summary>
        public ProductReleaseType Type
        {
            get
            {
                return this.type;
            }
        }

        public override string ToString()
        {
            if (Type == ProductReleaseType.Absolute)
            {
                return Line + "#" + Version;
            }
            else
            {
                // Anything other than Absolute is assumed to be Generic. A new release type would
                // trip this assertion.
                Contract.Assert(Type == ProductReleaseType.Generic);
                return Line + "#" + BaseVersion + ":" + Version;
            }
        }

        #region ICloneable Members

        /// <summary>
        /// Clone the product release
        /// </summary>
        /// <returns>A cloned instance of this product release.</returns>
        public IProductRelease Clone()
        {
            // This returns null if the explicit Clone ever yields something that is not an
            // IProductRelease. Today it always yields a ProductRelease.
            return (this as ICloneable).Clone() as IProductRelease;
        }

        object ICloneable.Clone()
        {
            // The id is copied afterwards through the setter. Otherwise the clone would keep the
            // Guid the constructor generates for it, and clone and source would not be identical.
            return new ProductRelease(line, baseVersion, versionSpecifier, type)
            {
                ProductReleaseId = ProductReleaseId
            };
        }

        #endregion

        #region IHashable Members

        public override Hash GetObjectHash()
        {
            // The id is hashed along with the data fields, so two equivalent releases with
            // different ids give different hashes. Reordering or adding fields changes every
            // digest.
            return Hasher.Create()
                .With(productReleaseId)
                .With(line)
                .With(baseVersion)
                .With(versionSpecifier)
                .With((int)type)
                .Digest();
        }

        #endregion

        #region Private Members

        private string productReleaseId;
        private string line;
        private string baseVersion;
        private string versionSpecifier;
        private ProductReleaseType type;

        #endregion
    }
}
