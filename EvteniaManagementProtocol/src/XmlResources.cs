namespace Evtenia.Management.Protocol
{
    using System;
    using System.Diagnostics.Contracts;
    using System.IO;
    using System.Linq;
    using System.Xml;

    /// <summary>
    /// An implementation of XmlResolver that provides resource access for schemas and XSLT transforms.
    /// </summary>
    public class XmlResourceResolver : XmlResolver
    {
        /// <summary>
        /// Fixed at construction, so one resolver instance only ever serves schemas or only ever
        /// serves transforms, never a mix of both.
        /// </summary>
        private readonly XmlResourceType resourceType;

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlResourceResolver"/> class.
        /// </summary>
        /// <param name="resourceType">The type of resources that will be made available through this resolver.</param>
        public XmlResourceResolver(XmlResourceType resourceType)
        {
            this.resourceType = resourceType;
        }

        /// <summary>
        /// Gets a value indicating the credentials to use when accessing external Uniform Resource Identifiers (URIs).
        /// </summary>
        /// <value>
        /// A <see cref="T:System.Net.ICredentials" /> that indicates the network credentials to use when accessing external resources. The default is null.
        /// </value>
        public override System.Net.ICredentials Credentials
        {
            // Credentials are ignored because resources are served from built-in schemas and
            // transforms, and no network access is made.
            set { }
        }

        /// <summary>
        /// Maps a URI to an object that contains the actual resource.
        /// </summary>
        /// <param name="absoluteUri">The URI returned from <see cref="M:System.Xml.XmlResolver.ResolveUri(System.Uri,System.String)" />.</param>
        /// <param name="role">The current version does not use this parameter when resolving URIs. This is provided for future extensibility purposes. For example, this can be mapped to the xlink:role and used as an implementation specific argument in other scenarios. </param>
        /// <param name="ofObjectToReturn">The type of object to return. The current version only returns System.IO.Stream objects.</param>
        /// <returns>A System.IO.Stream object or null if a type other than stream is specified.</returns>
        public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
        {
            Contract.Requires(absoluteUri != null);

            string fileName = Path.GetFileName(absoluteUri.AbsolutePath);
            if (this.resourceType == XmlResourceType.Schema)
            {
                return XmlResources.Schemas.GetSchemaStream(fileName);
            }
            else
            {
                // Any value other than Schema falls through to the transform lookup, so a new enum
                // member must get its own branch here.
                Contract.Assert(this.resourceType == XmlResourceType.Transform, "Unexpected XmlResourceType enumeration value.");
                return XmlResources.Transforms.GetTransformStream(fileName);
            }
        }
    }

    /// <summary>
    /// Defines the possible values for the type of XML resource.
    /// </summary>
    public enum XmlResourceType
    {
        /// <summary>
        /// Schema is pinned to 0 so that Transform is 1.
        /// </summary>
        Schema = 0,
        Transform
    }
}
