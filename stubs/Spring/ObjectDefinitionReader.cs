// Stand-in for Spring.NET written for this project (Spring.NET is not served here): reads object
// definition files in Spring.NET's XML format into definitions. The shapes understood (namespace
// http://www.springframework.net, or none):
//
//   <objects default-lazy-init="false">
//     <import resource="Other.xml"/>                       (relative to this file)
//     <alias name="obj" alias="otherName"/>
//     <object id="a" name="b,c" type="Ns.Type, Asm" singleton="true|false" scope="singleton|prototype"
//             lazy-init="true|false|default" init-method="M" destroy-method="M" depends-on="x,y">
//       <constructor-arg index="0" | name="p" [type="Ns.T, Asm"] value="text" | ref="id" | VALUE/>
//       <property name="P" value="text" | ref="id" | VALUE/>
//     </object>
//   </objects>
//
//   VALUE is one of: <value [type="T"]>text</value>, <ref object="id"/> (or local=/parent=), <idref object="id"/>,
//   <null/>, <object type="...">...</object> (inner object), <list [element-type="T"]>VALUE*</list>,
//   <set [element-type="T"]>VALUE*</set>, <dictionary [key-type="T"] [value-type="T"]>
//   <entry key="k" | key-ref="id" | <key>VALUE</key>  value="v" | value-ref="id" | VALUE/></dictionary>.
// Anything else is refused with a message naming the file and line, rather than being silently ignored.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace Spring.Objects.Factory.Support
{
    internal abstract class ValueSpec
    {
    }

    internal sealed class LiteralSpec : ValueSpec
    {
        public string Text;
        public string TypeName;
    }

    internal sealed class RefSpec : ValueSpec
    {
        public string ObjectName;
    }

    internal sealed class NullSpec : ValueSpec
    {
    }

    internal sealed class InnerObjectSpec : ValueSpec
    {
        public ObjectDefinition Definition;
    }

    internal sealed class ListSpec : ValueSpec
    {
        public readonly List<ValueSpec> Elements = new List<ValueSpec>();
        public string ElementTypeName;
        public bool IsSet;
    }

    internal sealed class DictionarySpec : ValueSpec
    {
        public readonly List<KeyValuePair<ValueSpec, ValueSpec>> Entries = new List<KeyValuePair<ValueSpec, ValueSpec>>();
        public string KeyTypeName;
        public string ValueTypeName;
    }

    internal sealed class ConstructorArgumentSpec
    {
        public int? Index;
        public string Name;
        public string TypeName;
        public ValueSpec Value;
        public string Location;
    }

    internal sealed class PropertySpec
    {
        public string Name;
        public ValueSpec Value;
        public string Location;
    }

    internal sealed class ObjectDefinition
    {
        public string Name;                 // null for an inner object
        public string TypeName;
        public Type ResolvedType;           // set on first creation
        public bool Singleton = true;
        public bool LazyInit;
        public string InitMethod;
        public string DestroyMethod;
        public readonly List<string> DependsOn = new List<string>();
        public readonly List<ConstructorArgumentSpec> ConstructorArguments = new List<ConstructorArgumentSpec>();
        public readonly List<PropertySpec> Properties = new List<PropertySpec>();
        public string Location;             // "file, line n" for messages

        public string Describe()
        {
            return (Name == null ? "inner object of type '" + TypeName + "'" : "object '" + Name + "'") + " defined in " + Location;
        }
    }

    /// <summary>Everything read from a set of resources: definitions by name (later files override earlier
    /// ones with the same name), aliases, and the order in which names were first defined.</summary>
    internal sealed class ObjectDefinitionRegistry
    {
        public readonly Dictionary<string, ObjectDefinition> Definitions = new Dictionary<string, ObjectDefinition>(StringComparer.Ordinal);
        public readonly Dictionary<string, string> Aliases = new Dictionary<string, string>(StringComparer.Ordinal);
        public readonly List<string> Order = new List<string>();

        public void Register(ObjectDefinition definition, IEnumerable<string> aliases)
        {
            if (!Definitions.ContainsKey(definition.Name))
            {
                Order.Add(definition.Name);
            }

            Definitions[definition.Name] = definition;
            Aliases.Remove(definition.Name);
            foreach (string alias in aliases)
            {
                if (alias != definition.Name)
                {
                    Aliases[alias] = definition.Name;
                }
            }
        }

        /// <summary>The definition's own name for a name or alias; null when unknown.</summary>
        public string Canonical(string name)
        {
            if (name == null)
            {
                return null;
            }

            for (int hops = 0; hops < 32; hops++)
            {
                if (Definitions.ContainsKey(name))
                {
                    return name;
                }

                if (!Aliases.TryGetValue(name, out string target))
                {
                    return null;
                }

                name = target;
            }

            return null;
        }
    }

    internal sealed class ObjectDefinitionReader
    {
        private static readonly char[] NameSeparators = { ',', ';', ' ', '\t', '\r', '\n' };
        private readonly ObjectDefinitionRegistry registry;
        private readonly HashSet<string> loading = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public ObjectDefinitionReader(ObjectDefinitionRegistry registry)
        {
            this.registry = registry;
        }

        /// <summary>Reads one resource: "file://~/x.xml" or "~/x.xml" (application base directory),
        /// "file://x.xml" or "x.xml" (relative: the application base directory if the file is there, else the
        /// current directory), "file:///abs/x.xml", an absolute path, "assembly://Asm/Ns/x.xml" (embedded
        /// resource Ns.x.xml of Asm), or "config://spring/objects" (an &lt;objects&gt; section of the
        /// configuration file, declared with Spring.Context.Support.DefaultSectionHandler).</summary>
        public void LoadResource(string uri, string relativeTo = null)
        {
            if (string.IsNullOrWhiteSpace(uri))
            {
                throw new ObjectDefinitionStoreException("An object definition resource has an empty uri.");
            }

            uri = uri.Trim();
            XDocument document;
            string description;
            if (uri.StartsWith("assembly://", StringComparison.OrdinalIgnoreCase))
            {
                document = LoadEmbedded(uri);
                description = uri;
            }
            else if (uri.StartsWith("config://", StringComparison.OrdinalIgnoreCase))
            {
                document = LoadFromConfiguration(uri);
                description = uri;
            }
            else
            {
                string path = ResolvePath(uri, relativeTo);
                if (!File.Exists(path))
                {
                    string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
                    bool looked = relativeTo == null && !Path.IsPathRooted(uri.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? uri.Substring(7) : uri)
                                  && !uri.Replace("file://", string.Empty).StartsWith("~", StringComparison.Ordinal);
                    throw new ObjectDefinitionStoreException("Cannot read object definitions from '" + uri + "': file '" + path + "' does not exist"
                                                             + (looked ? " (nor does it exist in the application directory '" + baseDirectory + "')." : "."));
                }

                if (!loading.Add(path))
                {
                    throw new ObjectDefinitionStoreException("Object definition file '" + path + "' imports itself (directly or through other files).");
                }

                try
                {
                    try
                    {
                        document = XDocument.Load(path, LoadOptions.SetLineInfo);
                    }
                    catch (Exception ex) when (ex is XmlException || ex is IOException || ex is UnauthorizedAccessException)
                    {
                        throw new ObjectDefinitionStoreException("Cannot read object definitions from '" + path + "': " + ex.Message, ex);
                    }

                    ReadObjects(document, path);
                }
                finally
                {
                    loading.Remove(path);
                }

                return;
            }

            ReadObjects(document, description);
        }

        private static string ResolvePath(string uri, string relativeTo)
        {
            string path = uri;
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring("file://".Length);
            }

            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory ?? Directory.GetCurrentDirectory();
            if (path.StartsWith("~/", StringComparison.Ordinal) || path.StartsWith("~\\", StringComparison.Ordinal))
            {
                return Path.GetFullPath(Path.Combine(baseDirectory, path.Substring(2)));
            }

            // "file:///C:/x" on Windows.
            if (path.Length > 3 && path[0] == '/' && path[2] == ':' && Path.DirectorySeparatorChar == '\\')
            {
                path = path.Substring(1);
            }

            if (Path.IsPathRooted(path))
            {
                return Path.GetFullPath(path);
            }

            if (relativeTo != null)
            {
                return Path.GetFullPath(Path.Combine(relativeTo, path));
            }

            string inBase = Path.GetFullPath(Path.Combine(baseDirectory, path));
            return File.Exists(inBase) ? inBase : Path.GetFullPath(path);
        }

        private static XDocument LoadEmbedded(string uri)
        {
            // assembly://AssemblyName/Namespace/Resource.xml
            string[] parts = uri.Substring("assembly://".Length).Split(new[] { '/' }, 3);
            if (parts.Length != 3)
            {
                throw new ObjectDefinitionStoreException("Resource uri '" + uri + "' is not of the form assembly://Assembly/Namespace/Resource.");
            }

            Assembly assembly = TypeResolver.LoadAssembly(parts[0])
                                ?? throw new ObjectDefinitionStoreException("Cannot read object definitions from '" + uri + "': assembly '" + parts[0] + "' cannot be loaded.");
            string resource = parts[1].Replace('/', '.') + "." + parts[2];
            Stream stream = assembly.GetManifestResourceStream(resource) ?? assembly.GetManifestResourceStream(parts[2]);
            if (stream == null)
            {
                throw new ObjectDefinitionStoreException("Cannot read object definitions from '" + uri + "': assembly '" + assembly.GetName().Name
                                                         + "' has no embedded resource '" + resource + "'.");
            }

            using (stream)
            {
                try
                {
                    return XDocument.Load(stream, LoadOptions.SetLineInfo);
                }
                catch (XmlException ex)
                {
                    throw new ObjectDefinitionStoreException("Cannot read object definitions from '" + uri + "': " + ex.Message, ex);
                }
            }
        }

        private static XDocument LoadFromConfiguration(string uri)
        {
            string section = uri.Substring("config://".Length);
            object content;
            try
            {
                content = ConfigurationManager.GetSection(section);
            }
            catch (ConfigurationErrorsException ex)
            {
                throw new ObjectDefinitionStoreException("Cannot read object definitions from '" + uri + "': " + ex.Message, ex);
            }

            if (!(content is XmlNode node))
            {
                throw new ObjectDefinitionStoreException("Cannot read object definitions from '" + uri + "': the configuration file has no section '" + section
                                                         + "' declared with type \"Spring.Context.Support.DefaultSectionHandler, Spring.Core\".");
            }

            return XDocument.Parse(node.OuterXml, LoadOptions.SetLineInfo);
        }

        private void ReadObjects(XDocument document, string resource)
        {
            XElement root = document.Root;
            if (root == null || root.Name.LocalName != "objects")
            {
                throw new ObjectDefinitionStoreException("'" + resource + "' is not an object definition file: its root element is <"
                                                         + root?.Name.LocalName + ">, not <objects>.");
            }

            bool defaultLazy = ParseBool(root, "default-lazy-init", false, resource);
            string directory = File.Exists(resource) ? Path.GetDirectoryName(resource) : null;
            foreach (XElement element in root.Elements())
            {
                switch (element.Name.LocalName)
                {
                    case "object":
                        ObjectDefinition definition = ReadObject(element, resource, defaultLazy, false, out List<string> aliases);
                        registry.Register(definition, aliases);
                        break;
                    case "alias":
                        string name = Required(element, "name", resource);
                        string alias = Required(element, "alias", resource);
                        registry.Aliases[alias] = name;
                        break;
                    case "import":
                        LoadResource(Required(element, "resource", resource), directory);
                        break;
                    case "description":
                        break;
                    default:
                        throw Unsupported(element, resource);
                }
            }
        }

        private ObjectDefinition ReadObject(XElement element, string resource, bool defaultLazy, bool inner, out List<string> aliases)
        {
            var definition = new ObjectDefinition { Location = Where(element, resource) };
            aliases = new List<string>();
            foreach (XAttribute attribute in element.Attributes())
            {
                if (attribute.IsNamespaceDeclaration)
                {
                    continue;
                }

                string value = attribute.Value;
                switch (attribute.Name.LocalName)
                {
                    case "id":
                        definition.Name = value.Trim();
                        break;
                    case "name":
                        aliases.AddRange(value.Split(NameSeparators, StringSplitOptions.RemoveEmptyEntries));
                        break;
                    case "type":
                        definition.TypeName = value;
                        break;
                    case "singleton":
                        definition.Singleton = ParseBool(element, "singleton", true, resource);
                        break;
                    case "scope":
                        switch (value.Trim())
                        {
                            case "singleton": definition.Singleton = true; break;
                            case "prototype": definition.Singleton = false; break;
                            default:
                                throw new ObjectDefinitionStoreException("Scope '" + value + "' at " + Where(element, resource)
                                                                         + " is not supported (only singleton and prototype).");
                        }

                        break;
                    case "lazy-init":
                        definition.LazyInit = value.Trim() == "default" ? defaultLazy : ParseBool(element, "lazy-init", false, resource);
                        break;
                    case "init-method":
                        definition.InitMethod = NullIfEmpty(value);
                        break;
                    case "destroy-method":
                        definition.DestroyMethod = NullIfEmpty(value);
                        break;
                    case "depends-on":
                        definition.DependsOn.AddRange(value.Split(NameSeparators, StringSplitOptions.RemoveEmptyEntries));
                        break;
                    default:
                        throw new ObjectDefinitionStoreException("Attribute '" + attribute.Name.LocalName + "' of <object> at " + Where(element, resource)
                                                                 + " is not supported by this Spring.NET stand-in.");
                }
            }

            if (element.Attribute("lazy-init") == null)
            {
                definition.LazyInit = defaultLazy;
            }

            if (string.IsNullOrWhiteSpace(definition.TypeName))
            {
                throw new ObjectDefinitionStoreException("<object> at " + Where(element, resource) + " has no type attribute.");
            }

            if (!inner)
            {
                if (definition.Name == null)
                {
                    if (aliases.Count == 0)
                    {
                        throw new ObjectDefinitionStoreException("<object> at " + Where(element, resource) + " has neither id nor name.");
                    }

                    definition.Name = aliases[0];
                }
            }
            else
            {
                definition.Name = null; // inner objects are never registered; they belong to the outer object
            }

            foreach (XElement child in element.Elements())
            {
                switch (child.Name.LocalName)
                {
                    case "constructor-arg":
                        var argument = new ConstructorArgumentSpec { Location = Where(child, resource) };
                        string index = (string)child.Attribute("index");
                        if (index != null)
                        {
                            if (!int.TryParse(index.Trim(), out int parsed) || parsed < 0)
                            {
                                throw new ObjectDefinitionStoreException("constructor-arg index '" + index + "' at " + argument.Location + " is not a number.");
                            }

                            argument.Index = parsed;
                        }

                        argument.Name = NullIfEmpty((string)child.Attribute("name"));
                        argument.TypeName = NullIfEmpty((string)child.Attribute("type"));
                        argument.Value = ReadHolderValue(child, resource, "value", "ref");
                        definition.ConstructorArguments.Add(argument);
                        break;
                    case "property":
                        definition.Properties.Add(new PropertySpec
                        {
                            Name = Required(child, "name", resource),
                            Value = ReadHolderValue(child, resource, "value", "ref"),
                            Location = Where(child, resource),
                        });
                        break;
                    case "description":
                        break;
                    default:
                        throw Unsupported(child, resource);
                }
            }

            return definition;
        }

        /// <summary>The value of a &lt;property&gt;, &lt;constructor-arg&gt; or &lt;entry&gt;: the value /
        /// ref attribute, or exactly one value element inside.</summary>
        private ValueSpec ReadHolderValue(XElement holder, string resource, string valueAttribute, string refAttribute, IEnumerable<XElement> children = null)
        {
            string text = (string)holder.Attribute(valueAttribute);
            string reference = (string)holder.Attribute(refAttribute);
            List<XElement> elements = (children ?? holder.Elements()).Where(e => e.Name.LocalName != "description").ToList();
            int given = (text != null ? 1 : 0) + (reference != null ? 1 : 0) + (elements.Count > 0 ? 1 : 0);
            if (given != 1 || elements.Count > 1)
            {
                throw new ObjectDefinitionStoreException("<" + holder.Name.LocalName + "> at " + Where(holder, resource)
                                                         + " must have exactly one of: a " + valueAttribute + " attribute, a " + refAttribute
                                                         + " attribute, or one value element inside.");
            }

            if (text != null)
            {
                return new LiteralSpec { Text = text };
            }

            if (reference != null)
            {
                return new RefSpec { ObjectName = reference.Trim() };
            }

            return ReadValueElement(elements[0], resource);
        }

        private ValueSpec ReadValueElement(XElement element, string resource)
        {
            switch (element.Name.LocalName)
            {
                case "value":
                    return new LiteralSpec { Text = element.Value, TypeName = NullIfEmpty((string)element.Attribute("type")) };
                case "ref":
                    string name = (string)element.Attribute("object") ?? (string)element.Attribute("local") ?? (string)element.Attribute("parent");
                    if (string.IsNullOrWhiteSpace(name))
                    {
                        throw new ObjectDefinitionStoreException("<ref> at " + Where(element, resource) + " names no object (use object=\"id\").");
                    }

                    return new RefSpec { ObjectName = name.Trim() };
                case "idref":
                    string idref = (string)element.Attribute("object") ?? (string)element.Attribute("local");
                    if (string.IsNullOrWhiteSpace(idref))
                    {
                        throw new ObjectDefinitionStoreException("<idref> at " + Where(element, resource) + " names no object.");
                    }

                    return new LiteralSpec { Text = idref.Trim() };
                case "null":
                    return new NullSpec();
                case "object":
                    return new InnerObjectSpec { Definition = ReadObject(element, resource, false, true, out _) };
                case "list":
                case "set":
                    var list = new ListSpec
                    {
                        ElementTypeName = NullIfEmpty((string)element.Attribute("element-type")),
                        IsSet = element.Name.LocalName == "set",
                    };
                    foreach (XElement child in element.Elements())
                    {
                        if (child.Name.LocalName != "description")
                        {
                            list.Elements.Add(ReadValueElement(child, resource));
                        }
                    }

                    return list;
                case "dictionary":
                    var dictionary = new DictionarySpec
                    {
                        KeyTypeName = NullIfEmpty((string)element.Attribute("key-type")),
                        ValueTypeName = NullIfEmpty((string)element.Attribute("value-type")),
                    };
                    foreach (XElement entry in element.Elements())
                    {
                        if (entry.Name.LocalName == "description")
                        {
                            continue;
                        }

                        if (entry.Name.LocalName != "entry")
                        {
                            throw Unsupported(entry, resource);
                        }

                        List<XElement> keyElements = entry.Elements().Where(e => e.Name.LocalName == "key").ToList();
                        List<XElement> others = entry.Elements().Where(e => e.Name.LocalName != "key").ToList();
                        ValueSpec key;
                        if (keyElements.Count > 1)
                        {
                            throw new ObjectDefinitionStoreException("<entry> at " + Where(entry, resource) + " has more than one <key>.");
                        }

                        if (keyElements.Count == 1)
                        {
                            if (entry.Attribute("key") != null || entry.Attribute("key-ref") != null)
                            {
                                throw new ObjectDefinitionStoreException("<entry> at " + Where(entry, resource) + " has both a key attribute and a <key> element.");
                            }

                            key = ReadHolderValue(keyElements[0], resource, "value", "ref");
                        }
                        else
                        {
                            key = ReadHolderValue(entry, resource, "key", "key-ref", Enumerable.Empty<XElement>());
                        }

                        dictionary.Entries.Add(new KeyValuePair<ValueSpec, ValueSpec>(key, ReadHolderValue(entry, resource, "value", "value-ref", others)));
                    }

                    return dictionary;
                default:
                    throw Unsupported(element, resource);
            }
        }

        private static ObjectDefinitionStoreException Unsupported(XElement element, string resource)
        {
            return new ObjectDefinitionStoreException("Element <" + element.Name.LocalName + "> at " + Where(element, resource)
                                                      + " is not supported by this Spring.NET stand-in (or is misplaced).");
        }

        private static string Required(XElement element, string attribute, string resource)
        {
            string value = (string)element.Attribute(attribute);
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ObjectDefinitionStoreException("<" + element.Name.LocalName + "> at " + Where(element, resource) + " needs a '" + attribute + "' attribute.");
            }

            return value.Trim();
        }

        private static bool ParseBool(XElement element, string attribute, bool otherwise, string resource)
        {
            string value = (string)element.Attribute(attribute);
            if (value == null || value.Trim().Length == 0 || value.Trim() == "default")
            {
                return otherwise;
            }

            if (bool.TryParse(value.Trim(), out bool result))
            {
                return result;
            }

            throw new ObjectDefinitionStoreException("Attribute " + attribute + "=\"" + value + "\" at " + Where(element, resource) + " is neither true nor false.");
        }

        private static string NullIfEmpty(string value)
        {
            return string.IsNullOrWhiteSpace(value) ? null : value.Trim();
        }

        private static string Where(XObject node, string resource)
        {
            var info = (IXmlLineInfo)node;
            return "'" + resource + "'" + (info.HasLineInfo() ? " line " + info.LineNumber : string.Empty);
        }
    }
}
