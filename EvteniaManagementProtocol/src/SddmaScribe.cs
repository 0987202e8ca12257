using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Schema;
using System.Xml.Xsl;
using Evtenia.Management.Utils;

namespace Evtenia.Management.Protocol
{
    /// <summary>Provides XML transformation and serialization for a specific Sddm message type in a generic manner.</summary>
    /// <typeparam name="TopLevelNode">The type of message that this Scribe will handle.</typeparam>
    /// <seealso cref="DocumentScribe{TopLevelNode}"/>
    public class SddmaScribe<TopLevelNode> : DocumentScribe<TopLevelNode> where TopLevelNode : new()
    {
        /// <summary>
        /// Static fields in a generic class exist once per closed type, so each TopLevelNode gets
        /// its own schema set and constraint table, and this initialiser runs once per type
        /// argument.
        /// </summary>
        private static readonly XmlSchemaSet schemas;
        private static readonly Dictionary<Type, XslCompiledTransform> protocolConstraints;

        static SddmaScribe()
        {
            schemas = new XmlSchemaSet();
            // Needed so that imports between the added schemas resolve against the embedded
            // resources when the set is compiled.
            schemas.XmlResolver = new XmlResourceResolver( XmlResourceType.Schema );

            schemas.Add( XmlResources.Schemas.Sddm );
            schemas.Add( XmlResources.Schemas.Common );
            schemas.Add( XmlResources.Schemas.Correlation );
            schemas.Add( XmlResources.Schemas.Translation );
            schemas.Add( XmlResources.Schemas.SubscriptionData );
            schemas.Add( XmlResources.Schemas.SubscriptionPolicy );
            schemas.Add( XmlResources.Schemas.UpdatingPolicy );
            schemas.Add( XmlResources.Schemas.BootstrapData );
            schemas.Add( XmlResources.Schemas.EMLibraryMigrationData );
            schemas.Add( XmlResources.Schemas.EMLibraryMigrationReport );
            schemas.Add( XmlResources.Schemas.UpdateHierarchyData );
            schemas.Add( XmlResources.Schemas.ServerSummaryData );
            schemas.Add( XmlResources.Schemas.AncillaryProductData );
            // The status envelope (whose update manager block is in Sddm) and the comparison
            // references and results that policies and statuses carry.
            schemas.Add( XmlResources.Schemas.Status );
            schemas.Add( XmlResources.Schemas.ClientSideComparison );

            schemas.Compile();

            // Only EntityEvent has a constraint transform; for every other message type the table
            // gives no transform.
            protocolConstraints = new Dictionary<Type, XslCompiledTransform>();
            protocolConstraints.Add( typeof(Evtenia.Management.Protocol.Parser.EntityEvent), XmlResources.Transforms.EntityEvent );
        }

        /// <summary>Determines if there are any constraints associated with this Scribe's protocol.</summary>
        /// <param name="useConstraints">Should constraints be evaluated?</param>
        /// <returns>The transform to evaluate the protocol constraints with [or null if this is not required]</returns>
        private static XslCompiledTransform ConstraintsIfRequired(bool useConstraints)
        {
            // Returns null when constraints are off or TopLevelNode has no entry, so the base
            // receives no transform in either case.
            if (useConstraints == true)
            {
                if (protocolConstraints.ContainsKey(typeof(TopLevelNode)))
                {
                    return protocolConstraints[typeof(TopLevelNode)];
                }
            }

            return null;
        }

        public SddmaScribe(System.Text.Encoding encoding, bool useConstraints) :
            base(schemas, encoding, ConstraintsIfRequired(useConstraints))
        {
        }

        /// <summary>
        /// Passes no constraint transform, the same as calling the two-argument constructor with
        /// useConstraints false.
        /// </summary>
        public SddmaScribe(System.Text.Encoding encoding) :
            base(schemas, encoding)
        {
        }
    }
}
