// Stand-in for Spring.NET written for this project (Spring.NET is not served here): reads object
// definition files in Spring.NET's XML format into definitions. The shapes understood (namespace
// http://www.springframework.net, or none):
//
//   <objects>
//     <object id="a" | name="a" type="Ns.Type, Asm" singleton="true|false" scope="singleton|prototype" lazy-init="true|false">
//       <constructor-arg index="0" | name="p" [type="Ns.T, Asm"] value="text" | ref="id" | VALUE/>
//       <property name="P" value="text" | ref="id" | VALUE/>
//     </object>
//   </objects>
//
//   VALUE is one of: <value>text</value>, <ref object="id"/>, <null/>, <object type="...">...</object> (inner
//   object), <list [element-type="T"]>VALUE*</list>, <dictionary [key-type="T"] [value-type="T"]>
//   <entry key="k" | key-ref="id"  value="v" | value-ref="id" | VALUE/>*</dictionary>.
// Anything else is refused with a message naming the file and line, rather than being silently ignored.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Spring.Objects.Factory.Support
{
    /// <summary>
    /// Reads object definition XML into a tree of definitions: each top-level &lt;object&gt;
    /// becomes an ObjectDefinition whose constructor arguments and properties hold ValueSpec
    /// subclasses (literal, ref, null, inner object, list, dictionary), nested as deeply as the XML
    /// nests them. LoadResource reads one file and stores each definition by name, keeping the
    /// order in which names first appear. ReadObject, ReadHolderValue and ReadValueElement call one
    /// another to descend through inner objects, lists and dictionaries.
    /// </summary>
    internal abstract class ValueSpec
    {
    }

    internal sealed class LiteralSpec : ValueSpec
    {
        public string Text;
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
        public readonly List<ConstructorArgumentSpec> ConstructorArguments = new List<ConstructorArgumentSpec>();
        public readonly List<PropertySpec> Properties = new List<PropertySpec>();
        public string Location;             // "file, line n" for messages

        public string Describe()
        {
            return (Name == null ? "inner object of type '" + TypeName + "'" : "object '" + Name + "'") + " defined in " + Location;
        }
    }

    internal sealed class ObjectDefinitionReader
    {
        /// <summary>Definitions by name; a later file overrides an earlier one's object of the same name.</summary>
        public readonly Dictionary<string, ObjectDefinition> Definitions = new Dictionary<string, ObjectDefinition>(StringComparer.Ordinal);

        /// <summary>The names in the order they were first defined.</summary>
        public readonly List<string> Order = new List<string>();

        /// <summary>Reads one resource: "file://~/x.xml" or "~/x.xml" (application base directory),
        /// "file://x.xml" or "x.xml" (relative: the application base directory if the file is there, else the
        /// current directory), "file:///abs/x.xml" or an absolute path.</summary>
        public void LoadResource(string uri)
        {
            string path = uri.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? uri.Substring("file://".Length) : uri;
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            if (path.StartsWith("~/", StringComparison.Ordinal))
            {
                path = Path.Combine(baseDirectory, path.Substring(2));
            }
            else if (!Path.IsPathRooted(path) && File.Exists(Path.Combine(baseDirectory, path)))
            {
                path = Path.Combine(baseDirectory, path);
            }

            path = Path.GetFullPath(path);
            if (!File.Exists(path))
            {
                throw new ObjectDefinitionStoreException("Cannot read object definitions from '" + uri + "': file '" + path + "' does not exist.");
            }

            XDocument document;
            try
            {
                document = XDocument.Load(path, LoadOptions.SetLineInfo);
            }
            catch (Exception ex) when (ex is XmlException || ex is IOException || ex is UnauthorizedAccessException)
            {
                throw new ObjectDefinitionStoreException("Cannot read object definitions from '" + path + "': " + ex.Message, ex);
            }

            XElement root = document.Root;
            if (root.Name.LocalName != "objects")
            {
                throw new ObjectDefinitionStoreException("'" + path + "' is not an object definition file: its root element is <"
                                                         + root.Name.LocalName + ">, not <objects>.");
            }

            foreach (XElement element in root.Elements())
            {
                if (element.Name.LocalName != "object")
                {
                    // Top-level elements other than <object> are refused here, whereas Spring.NET
                    // also accepts <import>, <alias> and <description>.
                    throw Unsupported(element, path);
                }

                ObjectDefinition definition = ReadObject(element, path, false);
                if (!Definitions.ContainsKey(definition.Name))
                {
                    Order.Add(definition.Name);
                }

                Definitions[definition.Name] = definition;
            }
        }

        private ObjectDefinition ReadObject(XElement element, string resource, bool inner)
        {
            var definition = new ObjectDefinition { Location = Where(element, resource) };
            foreach (XAttribute attribute in element.Attributes())
            {
                if (attribute.IsNamespaceDeclaration)
                {
                    continue;
                }

                string value = attribute.Value.Trim();
                switch (attribute.Name.LocalName)
                {
                    case "id":
                        definition.Name = value;
                        break;
                    case "name": // the object's name when it has no id (no aliases)
                        if (element.Attribute("id") == null)
                        {
                            // Spring.NET splits a name attribute at commas, semicolons and spaces
                            // into several aliases, but here the whole trimmed value becomes the
                            // one name.
                            definition.Name = value;
                        }

                        break;
                    case "type":
                        definition.TypeName = value;
                        break;
                    case "singleton":
                        definition.Singleton = ParseBool(attribute, resource);
                        break;
                    case "scope":
                        if (value != "singleton" && value != "prototype")
                        {
                            // Spring.NET also accepts the request, session and application scopes
                            // in web contexts, but this stub throws for them.
                            throw new ObjectDefinitionStoreException("Scope '" + value + "' at " + Where(element, resource)
                                                                     + " is not supported (only singleton and prototype).");
                        }

                        definition.Singleton = value == "singleton";
                        break;
                    case "lazy-init":
                        definition.LazyInit = ParseBool(attribute, resource);
                        break;
                    default:
                        // Other <object> attributes that Spring.NET accepts, such as parent,
                        // init-method, depends-on or factory-method, throw here.
                        throw new ObjectDefinitionStoreException("Attribute '" + attribute.Name.LocalName + "' of <object> at " + Where(element, resource)
                                                                 + " is not supported by this Spring.NET stand-in.");
                }
            }

            if (string.IsNullOrEmpty(definition.TypeName))
            {
                // Spring.NET lets a child definition with a parent attribute go without a type,
                // but this stub requires a type on every <object>.
                throw new ObjectDefinitionStoreException("<object> at " + Where(element, resource) + " has no type attribute.");
            }

            if (inner)
            {
                definition.Name = null; // inner objects are never registered; they belong to the outer object
            }
            else if (string.IsNullOrEmpty(definition.Name))
            {
                throw new ObjectDefinitionStoreException("<object> at " + Where(element, resource) + " has neither id nor name.");
            }

            foreach (XElement child in element.Elements())
            {
                switch (child.Name.LocalName)
                {
                    case "constructor-arg":
                        var argument = new ConstructorArgumentSpec
                        {
                            Name = NullIfEmpty((string)child.Attribute("name")),
                            TypeName = NullIfEmpty((string)child.Attribute("type")),
                            Value = ReadHolderValue(child, resource, "value", "ref"),
                        };
                        string index = (string)child.Attribute("index");
                        if (index != null)
                        {
                            if (!int.TryParse(index.Trim(), out int parsed) || parsed < 0)
                            {
                                throw new ObjectDefinitionStoreException("constructor-arg index '" + index + "' at " + Where(child, resource) + " is not a number.");
                            }

                            argument.Index = parsed;
                        }

                        definition.ConstructorArguments.Add(argument);
                        break;
                    case "property":
                        string name = NullIfEmpty((string)child.Attribute("name"))
                                      ?? throw new ObjectDefinitionStoreException("<property> at " + Where(child, resource) + " has no name attribute.");
                        definition.Properties.Add(new PropertySpec
                        {
                            Name = name,
                            Value = ReadHolderValue(child, resource, "value", "ref"),
                            Location = Where(child, resource),
                        });
                        break;
                    default:
                        throw Unsupported(child, resource);
                }
            }

            return definition;
        }

        /// <summary>The value of a &lt;property&gt;, &lt;constructor-arg&gt; or &lt;entry&gt;: the value /
        /// ref attribute, or exactly one value element inside.</summary>
        private ValueSpec ReadHolderValue(XElement holder, string resource, string valueAttribute, string refAttribute)
        {
            string text = (string)holder.Attribute(valueAttribute);
            string reference = (string)holder.Attribute(refAttribute);
            List<XElement> elements = holder.Elements().ToList();
            int given = (text != null ? 1 : 0) + (reference != null ? 1 : 0) + elements.Count;
            if (given != 1)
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
                    // Attributes on <value> are ignored here, including type, which Spring.NET
                    // uses to choose the value's type.
                    return new LiteralSpec { Text = element.Value };
                case "ref":
                    // Only the object attribute is read, so <ref local="..."/> and <ref
                    // parent="..."/>, which Spring.NET accepts, throw here.
                    string name = NullIfEmpty((string)element.Attribute("object"))
                                  ?? throw new ObjectDefinitionStoreException("<ref> at " + Where(element, resource) + " names no object (use object=\"id\").");
                    return new RefSpec { ObjectName = name };
                case "null":
                    return new NullSpec();
                case "object":
                    return new InnerObjectSpec { Definition = ReadObject(element, resource, true) };
                case "list":
                    var list = new ListSpec { ElementTypeName = NullIfEmpty((string)element.Attribute("element-type")) };
                    foreach (XElement child in element.Elements())
                    {
                        list.Elements.Add(ReadValueElement(child, resource));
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
                        if (entry.Name.LocalName != "entry")
                        {
                            throw Unsupported(entry, resource);
                        }

                        string key = (string)entry.Attribute("key");
                        string keyRef = (string)entry.Attribute("key-ref");
                        // Keys must come from the key or key-ref attribute, so a nested <key>
                        // element, which Spring.NET allows, is refused here.
                        if ((key == null) == (keyRef == null))
                        {
                            throw new ObjectDefinitionStoreException("<entry> at " + Where(entry, resource) + " must have either a key or a key-ref attribute.");
                        }

                        ValueSpec keySpec = key != null ? (ValueSpec)new LiteralSpec { Text = key } : new RefSpec { ObjectName = keyRef.Trim() };
                        dictionary.Entries.Add(new KeyValuePair<ValueSpec, ValueSpec>(keySpec, ReadHolderValue(entry, resource, "value", "value-ref")));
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

        private static bool ParseBool(XAttribute attribute, string resource)
        {
            if (bool.TryParse(attribute.Value.Trim(), out bool result))
            {
                return result;
            }

            throw new ObjectDefinitionStoreException("Attribute " + attribute.Name.LocalName + "=\"" + attribute.Value + "\" at "
                                                     + Where(attribute.Parent, resource) + " is neither true nor false.");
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
