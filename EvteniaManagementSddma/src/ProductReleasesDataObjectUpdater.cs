/*
 * Converts product release information in both directions between a parsed protocol reply, whose
 * items hold release records with named attributes, and a domain object holding product instances.
 * Reading works per reply item in two passes over the absolute releases. The first pass builds one
 * instance per release, including its simple attributes, resubscriptions and release tags. The
 * second pass links each instance to the components its includes list names, matched against
 * instances of the same item. Writing flattens every instance back into an absolute release record
 * and wraps all of them in a single result named "N/A".
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Collections;
using Evtenia.Management.Protocol.Parser;
using Parser = Evtenia.Management.Protocol.Parser;
using Attribute = Evtenia.Management.Protocol.Parser.Attribute;

using log4net;

namespace Evtenia.Management.Sddma
{
    [CLSCompliant(false)]
    public partial class ProductReleasesDataObjectUpdater: IObjectUpdater<ProductReleasesData, ProductReleasesReply>
    {
        /// <summary>
        /// Used only to report a component reference that matches no instance; such a reference is
        /// logged, not thrown.
        /// </summary>
        private static readonly ILog log =
            LogManager.GetLogger(typeof(ProductReleasesDataObjectUpdater));

        // Constructor
        public ProductReleasesDataObjectUpdater()
        {
        }

        #region Extracting data into object

        /// <summary>
        /// Builds the tail shared by error messages, such as " of release Foo absolute 1.2.", from
        /// the release's line, type name and version.
        /// </summary>
        private static string ErrorMessagePostfix(Parser.ProductRelease release)
        {
            StringBuilder message = new StringBuilder();
            message.Append(" of release ").Append(release.productLine).
                    Append(" ").Append(release.type.ToString()).
                    Append(" ").Append(release.version).Append(".");
            return message.ToString();
        }

        /// <summary>
        /// Returns the values of the first attribute whose name matches, cast item by item to
        /// NodeType; later attributes with the same name are ignored. A null result means no such
        /// attribute exists, while an attribute with no items gives an empty array; callers treat
        /// both as "not set".
        /// </summary>
        private static string[] ExtractAttribute<NodeType>(AttributeName name, Parser.ProductRelease release) where NodeType: SimpleAttribute
        {
            foreach (Attribute attribute in release.attribute ?? new Attribute[0])
            {
                Contract.Assert(attribute != null);
                if (attribute.name == name)
                {
                    // A missing item list becomes an empty array, so a present but empty attribute
                    // still yields a non-null result.
                    object[] items = attribute.Items ?? new string[0];
                    // Quoting http://msdn.microsoft.com/en-us/library/bb534135.aspx:
                    //   --------
                    //   Warning
                    //   There are some variations in the way that anonymous methods and regular methods
                    //   reference Overload and infer type arguments. For example, when ConvertAll is
                    //   assigned to a delegate, the compiler resolves the correct overload of ConvertAll.
                    //   However, when ConvertAll is passed directly as an argument to a method, the compiler
                    //   tries to resolve the overload by using all overloads available and results in an error.
                    //   --------
                    Converter<object, string> converter = delegate(object item)
                    {
                        // Every item of the attribute must be of the requested simple kind; the
                        // cast below depends on it.
                        Contract.Assert(item is NodeType);
                        return ((NodeType)item).value;
                    };
                    return Array.ConvertAll<object, string>(items, converter);
                }
            }
            // Null, not an empty array, marks the attribute as absent.
            return null;
        }

        /// <summary>
        /// Wraps ExtractStructuredData so a bad node fails with a GeneralException that names the
        /// node, the attribute and the release. A null result is reported as a node of the wrong
        /// kind. A result shorter than parts is reported by naming the first part not returned:
        /// with parts Line, BaseVersion, FullVersion and two items back, the message names
        /// FullVersion. Longer results pass through unchanged.
        /// </summary>
        private static string[] CheckedExtractStructuredData<NodeType>(Parser.ProductRelease release, string nodeName,
                                                                string attributeName, object node, string[] parts)
            where NodeType: StructuredAttribute
        {
            string[] items = ExtractStructuredData<NodeType>(node, parts);
            if (items == null)
            {
                StringBuilder message = new StringBuilder();
                message.Append("Node of type ").Append(nodeName).
                        Append(" expected in attribute ").Append(attributeName).
                        Append(ErrorMessagePostfix(release));
                throw new GeneralException(message.ToString());
            }
            if (items.Length < parts.Length)
            {
                StringBuilder message = new StringBuilder();
                message.Append("Node of type ").Append(nodeName).
                        Append(" expects element called ").Append(parts[items.Length]).
                        Append(" in attribute ").Append(attributeName).
                        Append(ErrorMessagePostfix(release));
                throw new GeneralException(message.ToString());
            }
            return items;
        }

        /// <summary>
        /// Collects resubscriptions from every Resubscriptions attribute, not only the first. Each
        /// node can yield up to two releases: a non-empty FullVersion gives a two-argument release,
        /// and a non-empty BaseVersion gives a three-argument release with an empty third value.
        /// For example, Line "X", BaseVersion "" and FullVersion "2.0" give one release ("X",
        /// "2.0"); a node with both versions empty adds nothing.
        /// </summary>
        private static List<IProductRelease> ExtractResubscriptions(Parser.ProductRelease release)
        {
            List<IProductRelease> resubscriptions = new List<IProductRelease>();
            foreach (Attribute attribute in release.attribute ?? new Attribute[0])
            {
                Contract.Assert(attribute != null);
                if (attribute.name == AttributeName.Resubscriptions && attribute.Items != null &&
                    attribute.Items.Length >= 1)
                {
                    foreach (object node in attribute.Items)
                    {
                        // The order of these names fixes the indexes read below: 0 is the line, 1
                        // the base version, 2 the full version.
                        string[] parts = { "Line", "BaseVersion", "FullVersion" };
                        string[] items =
                            CheckedExtractStructuredData<ResubscriptionSpecification>(release, "resubscription",
                                                                                   "Resubscriptions", node, parts);
                        Contract.Assert(items.Length == 3);
                        // The full-version entry is added before the base-version entry when a
                        // node carries both.
                        if (!string.IsNullOrEmpty(items[2]))
                            resubscriptions.Add(new ProductRelease(items[0], items[2]));
                        if (!string.IsNullOrEmpty(items[1]))
                            resubscriptions.Add(new ProductRelease(items[0], items[1], string.Empty));
                    }
                }
            }
            return resubscriptions;
        }

        /// <summary>
        /// Adds each release tag node of every ReleaseTags attribute to the instance as base
        /// version, tag and label, in that index order; attributes with no items are skipped.
        /// </summary>
        private static void ExtractReleaseTags(ProductInstance instance, Parser.ProductRelease release)
        {
            foreach (Attribute attribute in release.attribute ?? new Attribute[0])
            {
                Contract.Assert(attribute != null);
                if (attribute.name == AttributeName.ReleaseTags && attribute.Items != null &&
                    attribute.Items.Length >= 1)
                {
                    foreach (object node in attribute.Items)
                    {
                        string[] parts = { "BaseVersion", "Tag", "Label" };
                        string[] items =
                            CheckedExtractStructuredData<ReleaseTagSpecification>(release, "releaseTag", "ReleaseTags",
                                                                               node, parts);
                        Contract.Assert(items.Length == 3);
                        instance.AddReleaseTag(items[0], items[1], items[2]);
                    }
                }
            }
        }

        /// <summary>
        /// Builds an instance from one absolute release; a release with an empty or null line or
        /// version is rejected with a GeneralException. Single-valued attributes take their first
        /// value or null. Features, platforms and roles are passed as extracted, so they may be
        /// null. Resubscriptions and release tags are attached after construction. Components are
        /// not linked here, because that needs every instance of the reply item to exist first.
        /// </summary>
        private static ProductInstance ProductInstanceFromData(Parser.ProductRelease release)
        {
            Contract.Assert(release.type == Parser.ProductReleaseType.absolute);
            if (string.IsNullOrEmpty(release.productLine) || string.IsNullOrEmpty(release.version))
            {
                // A null line or version formats as empty text in this message.
                throw new GeneralException(
                    string.Format(CultureInfo.InvariantCulture,
                                  "The product line and version of a product release cannot be empty. See {0}#{1}.",
                                  release.productLine, release.version));
            }

            string[] features     = ExtractAttribute<TokenAttribute>  (AttributeName.Features,
                                                                      release);
            string[] platforms    = ExtractAttribute<TokenAttribute>  (AttributeName.Platforms,
                                                                      release);
            string[] roles        = ExtractAttribute<TokenAttribute>  (AttributeName.Roles,
                                                                      release);
            string[] identityTags = ExtractAttribute<TokenAttribute>  (AttributeName.IdentityTag,
                                                                      release);
            // For example, an IdentityTag attribute with values "a" and "b" gives "a"; an absent
            // or empty attribute gives null.
            string   identityTag  = null == identityTags || 0 >= identityTags.Length
                                    ? null
                                    : identityTags[0];
            string[] lifeStages   = ExtractAttribute<TokenAttribute>  (AttributeName.Lifestage,
                                                                      release);
            string   lifeStage    = null == lifeStages || 0 >= lifeStages.Length
                                    ? null
                                    : lifeStages[0];
            string[] defaultHomes = ExtractAttribute<StringAttribute> (AttributeName.DefaultHomeFolder,
                                                                      release);
            string   defaultHome  = null == defaultHomes || 0 >= defaultHomes.Length
                                    ? null
                                    : defaultHomes[0];
            string[] emlVersions  = ExtractAttribute<StringAttribute> (AttributeName.EMLVersion,
                                                                      release);
            string   emlVersion   = null == emlVersions || 0 >= emlVersions.Length
                                    ? null
                                    : emlVersions[0];

            ProductInstance result = new ProductInstance(release.productLine, release.version, identityTag, emlVersion,
                                                         defaultHome, lifeStage, platforms, features, roles);
            foreach (IProductRelease resubscription in ExtractResubscriptions(release))
            {
                result.AddResubscription(resubscription);
            }
            ExtractReleaseTags(result, release);
            return result;
        }

        /// <summary>
        /// Returns the first instance whose MatchesRelease accepts the release, or null when none
        /// does, by a linear scan of the list.
        /// </summary>
        private static IProductInstance FindInstanceReferredToByRelease(List<ProductInstance> products,
                                                                        IProductRelease referantRelease)
        {
            Contract.Requires(products != null);
            Contract.Requires(referantRelease != null);
            return products.Find(
                delegate(ProductInstance instance)
                    {
                        Contract.Assert(instance != null);
                        return instance.MatchesRelease(referantRelease);
                    });
        }

        /// <summary>
        /// Resolves each selector in the includes list by building a release from its line and
        /// version and searching the instances of the same reply item. A match is added as a
        /// component of the current instance. A miss is logged and skipped, so a dangling reference
        /// never aborts reading.
        /// </summary>
        private static void LinkUpInstances(List<ProductInstance> products, ProductInstance currentInstance,
                                            Includes components)
        {
            Contract.Requires(products != null);
            Contract.Requires(currentInstance != null);
            Contract.Requires(components != null);
            foreach (ProductReleaseSelector release in components.productReleaseID ?? new ProductReleaseSelector[0])
            {
                Contract.Assert(release != null);
                Contract.Assert(release.type == Parser.ProductReleaseType.absolute);
                IProductRelease releaseFactory = new ProductRelease(release.productLine, release.version);
                IProductInstance referredInstance = FindInstanceReferredToByRelease(products, releaseFactory);
                if (referredInstance != null)
                {
                    currentInstance.AddComponent(referredInstance);
                }
                else
                {
                    log.ErrorFormat("Product {0}#{1} has component {2}#{3} which could not be found in product releases.",
                                    currentInstance.Line, currentInstance.Version, release.productLine,
                                    release.version);
                }
            }
        }

        /// <summary>
        /// Calls the action once per absolute release in array order and silently skips every other
        /// type. Both passes in GetProductInstances go through this filter, which keeps them
        /// visiting the same releases in the same order.
        /// </summary>
        private static void ForEachAbsoluteReleaseDo(Parser.ProductRelease[] releases, Action<Parser.ProductRelease> action)
        {
            Contract.Requires(releases != null);
            Contract.Requires(action != null);
            foreach (Parser.ProductRelease release in releases)
            {
                Contract.Assert(release != null);
                if (release.type != Parser.ProductReleaseType.absolute) continue;
                action(release);
            }
        }

        /// <summary>
        /// Produces the instances of all reply items in item order. Each item is handled on its
        /// own: its instances are built first, then linked, then appended. Every item must be a
        /// release result.
        /// </summary>
        private static List<ProductInstance> GetProductInstances(ProductReleasesReply reply)
        {
            List<ProductInstance> result = new List<ProductInstance>();
            foreach (object item in reply.Items)
            {
                ProductReleaseResult results = item as ProductReleaseResult;
                Contract.Assert(results != null);
                // A fresh list per item means component references only resolve against releases
                // of the same item.
                List<ProductInstance> products = new List<ProductInstance>();
                // An item without releases contributes no instances.
                if (results.productRelease == null)
                    continue;
                ForEachAbsoluteReleaseDo(
                    results.productRelease,
                    delegate(Parser.ProductRelease releaseData)
                    {
                        products.Add(ProductInstanceFromData(releaseData));
                    });
                // The second pass pairs the nth absolute release with the nth instance built in
                // the first pass. This holds because the first pass adds exactly one instance per
                // absolute release, or throws.
                IEnumerator<ProductInstance> instanceIter = products.GetEnumerator();
                ForEachAbsoluteReleaseDo(
                    results.productRelease,
                    delegate(Parser.ProductRelease releaseData)
                    {
                        // The enumerator must advance for every absolute release, including those
                        // without includes; moving this inside the check below would pair later
                        // releases with the wrong instances.
                        instanceIter.MoveNext();
                        if (releaseData.includes != null)
                        {
                            LinkUpInstances(products, instanceIter.Current, releaseData.includes);
                        }
                    });
                // Instances are appended only after linking, so cross references inside an item
                // are complete.
                result.AddRange(products);
            }
            return result;
        }

        #endregion

        #region Extracting object into data

        /// <summary>
        /// Builds an attribute holding one ParsedType entry per collection value, in collection
        /// order. An empty collection gives a zero-length Items array rather than null, so the
        /// attribute is still written.
        /// </summary>
        private static Attribute ConstructSimpleAttribute<ParsedType>(AttributeName name, IStringCollection collection)
            where ParsedType: SimpleAttribute, new()
        {
            Attribute result = new Attribute();
            result.name = name;
            result.Items = new ParsedType[collection.Count];
            int i = 0;
            while (!(i == collection.Count))
            {
                ParsedType entry = new ParsedType();
                entry.value = collection.ItemAt(i);
                result.Items[i] = entry;
                i++;
            }
            return result;
        }

        /// <summary>
        /// Wraps a single value in a one-element collection, so the attribute always has exactly
        /// one item, even when the value is empty.
        /// </summary>
        private static Attribute ConstructSimpleAttribute<ParsedType>(AttributeName name, string value)
            where ParsedType : SimpleAttribute, new()
        {
            StringCollection collection = new StringCollection();

            collection.Add(value);
            return ConstructSimpleAttribute<ParsedType>(name, collection);
        }

        /// <summary>
        /// Creates one simple value node for use inside a structured element.
        /// </summary>
        private static ParsedType MakeSimpleValue<ParsedType>(string value)
            where ParsedType: SimpleAttribute, new()
        {
            ParsedType simple = new ParsedType();
            simple.value = value;
            return simple;
        }

        /// <summary>
        /// Pairs an element name with its simple value, as release tag and resubscription nodes
        /// expect.
        /// </summary>
        private static StructuredElement MakeStructuredElement(string name, SimpleAttribute contents)
        {
            return new StructuredElement { name = name, Item = contents };
        }

        /// <summary>
        /// Appends one absolute release per domain instance, in instance order. EmlVersion,
        /// IdentityTag and LifeStage are written only when non-empty. Features, platforms, roles
        /// and the default home folder are always written. ReleaseTags and Resubscriptions
        /// attributes are always present, with null items when there is nothing to hold. The
        /// instance must expose non-null components.
        /// </summary>
        private static void PopulateProductReleases(List<Parser.ProductRelease> releases, ProductReleasesData domainObject)
        {
            Contract.Requires(releases != null);
            Contract.Requires(domainObject != null);
            Contract.Assert(domainObject.ProductInstances != null);
            foreach (IProductInstance instance in domainObject.ProductInstances)
            {
                Contract.Assert(instance != null);
                Parser.ProductRelease release = new Parser.ProductRelease();
                release.type = Parser.ProductReleaseType.absolute;
                release.productLine = instance.Line;
                release.version = instance.Version;
                List<Attribute> attributes = new List<Attribute>();
                // These string properties are read through Length, so they must be non-null.
                if (instance.EmlVersion.Length > 0)
                    attributes.Add(ConstructSimpleAttribute<StringAttribute>(AttributeName.EMLVersion,
                                                                            instance.EmlVersion));
                if (instance.IdentityTag.Length > 0)
                    attributes.Add(ConstructSimpleAttribute<TokenAttribute>(AttributeName.IdentityTag,
                                                                           instance.IdentityTag));
                attributes.Add(ConstructSimpleAttribute<TokenAttribute>(AttributeName.Features, instance.Features));
                attributes.Add(ConstructSimpleAttribute<TokenAttribute>(AttributeName.Platforms, instance.Platforms));
                attributes.Add(ConstructSimpleAttribute<TokenAttribute>(AttributeName.Roles, instance.Roles));
                attributes.Add(ConstructSimpleAttribute<StringAttribute>(AttributeName.DefaultHomeFolder,
                                                                        instance.DefaultHomeFolder));
                if (instance.LifeStage.Length > 0)
                    attributes.Add(ConstructSimpleAttribute<TokenAttribute>(
                                                                 AttributeName.Lifestage,
                                                                 instance.LifeStage));
                Attribute releaseTagAttribute = new Attribute();
                releaseTagAttribute.name = AttributeName.ReleaseTags;
                List<ReleaseTagSpecification> releaseTags = new List<ReleaseTagSpecification>();
                foreach (IProductRelease generic in instance.Releases)
                {
                    Contract.Assert(generic != null);
                    // Only generic releases become release tags: the base version, the version as
                    // the tag, and the label the instance holds for that release. They use the
                    // same element order that ExtractReleaseTags reads back.
                    if (generic.Type != ProductReleaseType.Generic) continue;
                    ReleaseTagSpecification tagSpecification = new ReleaseTagSpecification();
                    tagSpecification.element = new StructuredElement[3];
                    tagSpecification.element[0] = MakeStructuredElement("BaseVersion",
                                                                        MakeSimpleValue<StringAttribute>(
                                                                            generic.BaseVersion));
                    tagSpecification.element[1] = MakeStructuredElement("Tag",
                                                                        MakeSimpleValue<TokenAttribute>(
                                                                            generic.Version));
                    tagSpecification.element[2] = MakeStructuredElement("Label",
                                                                        MakeSimpleValue<TokenAttribute>(
                                                                            instance.LookupLabelForRelease(generic)));
                    releaseTags.Add(tagSpecification);
                }
                // Null items make ExtractReleaseTags skip this attribute when read back, so an
                // instance without generic releases reads back without tags.
                releaseTagAttribute.Items = releaseTags.Count > 0 ? releaseTags.ToArray() : null;
                attributes.Add(releaseTagAttribute);
                Attribute resubscriptionAttribute = new Attribute();
                resubscriptionAttribute.name = AttributeName.Resubscriptions;
                List<ResubscriptionSpecification> resubscriptions = new List<ResubscriptionSpecification>();
                foreach (IProductRelease resub in instance.Resubscriptions)
                {
                    Contract.Assert(resub != null);
                    ResubscriptionSpecification resubSpec = new ResubscriptionSpecification();
                    resubSpec.element = new StructuredElement[3];
                    resubSpec.element[0] = MakeStructuredElement("Line",
                                                                 MakeSimpleValue<TokenAttribute>(resub.Line));
                    // A generic resubscription is written with its base version and an empty full
                    // version; any other type is written with its version as the full version and
                    // an empty base version. For example, a non-generic release on line "X" with
                    // version "3.1" becomes Line "X", BaseVersion "" and FullVersion "3.1".
                    resubSpec.element[1] = MakeStructuredElement("BaseVersion",
                                                                 MakeSimpleValue<StringAttribute>(
                                                                     resub.Type != ProductReleaseType.Generic
                                                                             ? ""
                                                                             : resub.BaseVersion));
                    resubSpec.element[2] = MakeStructuredElement("FullVersion",
                                                                 MakeSimpleValue<StringAttribute>(
                                                                     resub.Type != ProductReleaseType.Generic
                                                                             ? resub.Version
                                                                             : ""));
                    resubscriptions.Add(resubSpec);
                }
                // An empty list is written as null items, which ExtractResubscriptions skips when
                // reading.
                resubscriptionAttribute.Items = resubscriptions.Count > 0 ? resubscriptions.ToArray() : null;
                attributes.Add(resubscriptionAttribute);
                release.attribute = attributes.ToArray();
                // Components are written as absolute selectors carrying only line and version.
                // When read back, they are resolved against the instances of the same result.
                List<ProductReleaseSelector> components = new List<ProductReleaseSelector>();
                Contract.Assert(instance.Components != null);
                foreach (IProductInstance component in instance.Components)
                {
                    Contract.Assert(component != null);
                    ProductReleaseSelector selector = new ProductReleaseSelector();
                    selector.productLine = component.Line;
                    selector.type = Parser.ProductReleaseType.absolute;
                    selector.version = component.Version;
                    components.Add(selector);
                }
                Includes includes = new Includes();
                includes.productReleaseID = components.ToArray();
                // With no components, includes stays null, and the reading side then skips linking
                // for this release.
                release.includes = components.Count > 0 ? includes : null;
                releases.Add(release);
            }
        }

        #endregion

        #region Implementation of object to data Updater

        /// <summary>
        /// Replaces the domain object's instances with those built from all reply items. The
        /// preconditions require at least one item and check that the first is a release result;
        /// GetProductInstances asserts the same for every item. Any GeneralException from a
        /// malformed release propagates before the domain object is changed.
        /// </summary>
        public void UpdateObjectFromData(ProductReleasesData domainObject, ProductReleasesReply data)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(data != null);
            Contract.Requires(!data.Equals(null));
            Contract.Requires(data.Items != null);
            Contract.Requires(data.Items.Length > 0);
            Contract.Requires(data.Items[0] is ProductReleaseResult);
            domainObject.SetProductInstances(GetProductInstances(data));
        }

        /// <summary>
        /// Overwrites whatever items the reply held with a single result containing every instance
        /// as an absolute release, named "N/A".
        /// </summary>
        public void UpdateDataFromObject(ProductReleasesReply data, ProductReleasesData domainObject)
        {
            List<Parser.ProductRelease> releases = new List<Parser.ProductRelease>();
            PopulateProductReleases(releases, domainObject);
            ProductReleaseResult result = new ProductReleaseResult();
            result.productRelease = releases.ToArray();
            result.name = "N/A";
            data.Items = new ProductReleaseResult[1];
            data.Items[0] = result;
            // An existing action reply and its correlation ID are kept; only a missing one is
            // created, with the "N/A" placeholder.
            if (data.actionReply == null)
            {
                data.actionReply = new actionReply();
                data.actionReply.correlationID = "N/A";
            }
        }

        #endregion
    }
}
