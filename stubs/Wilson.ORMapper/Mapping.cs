// Stand-in for the Wilson ORMapper, written for this project (the ORMapper is not served by any registry):
// reading the mapping file and resolving its entities, attributes and relations.
//
// The mapping format (the plain form of Wilson's mapping XML; elements and attributes other than these are ignored):
//   <mappings>
//     <entity type="Namespace.Class" table="dbo.Table" keyMember="m_id" keyType="Auto">
//       <attribute member="m_id" field="ID" />
//       <attribute member="m_name" field="Name" />
//       <attribute member="m_uprn" field="RowVersion" persistType="Concurrent" />
//       <relation relationship="ManyToMany" member="m_items" type="Namespace.Item"
//                 table="dbo.TableItem" field="TableID" manyToField="ItemID" />
//     </entity>
//   </mappings>
// - entity/@type: the class that is created when rows are read (full name, or assembly-qualified). A request for a
//   base class of it (GetObject<Base>) is served by this entity, and an object of a class between the two is
//   mapped by it too.
// - keyMember: the member holding the key; it must also be listed as an attribute (which names its column).
//   keyType "Auto": the database assigns the key (INSERT ... RETURNING); "User": the object's key is inserted.
// - attribute/@persistType: "Persist" (default: read and written), "ReadOnly" (read, never written, read back
//   after each write) or "Concurrent" (a row version kept by the database: never written, compared in the WHERE
//   clause of UPDATE and DELETE, read back after each write).
// - relation: only relationship="ManyToMany": a link table (@table) whose @field holds this entity's key and whose
//   @manyToField holds the key of the related entity (@type). Relations are loaded with the object.
// Member names are field or property names; a class that implements IObjectHelper is read and written through it.
// Table and column names are written into the SQL as they stand (unquoted).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Wilson.ORMapper
{
    internal enum PersistType
    {
        Persist,
        ReadOnly,
        Concurrent,
    }

    internal enum KeyType
    {
        Auto,
        User,
    }

    internal sealed class AttributeMap
    {
        public string Member;
        public string Field;
        public PersistType PersistType;
        /// <summary>Declared type of the member when it can be found by reflection, else null.</summary>
        public Type MemberType;

        public bool IsWritten { get { return PersistType == PersistType.Persist; } }
    }

    internal sealed class RelationMap
    {
        public EntityMap Owner;
        public string Member;
        public string TypeName;
        public EntityMap Target;
        public string Table;
        public string Field;
        public string ManyToField;
        /// <summary>Declared type of the member when it can be found by reflection, else null.</summary>
        public Type MemberType;
    }

    internal sealed class EntityMap
    {
        public Type Type;
        public string Table;
        public KeyType KeyType;
        public AttributeMap Key;
        public readonly List<AttributeMap> Attributes = new List<AttributeMap>();
        public readonly List<RelationMap> Relations = new List<RelationMap>();

        public IEnumerable<AttributeMap> Concurrency
        {
            get { return Attributes.Where(a => a.PersistType == PersistType.Concurrent); }
        }

        /// <summary>Columns the database fills in itself and that are read back after an INSERT or UPDATE.</summary>
        public IEnumerable<AttributeMap> DatabaseMaintained
        {
            get { return Attributes.Where(a => a != Key && a.PersistType != PersistType.Persist); }
        }

        public override string ToString() { return Type.FullName + " (" + Table + ")"; }
    }

    internal sealed class MappingSet
    {
        private readonly List<EntityMap> m_entities = new List<EntityMap>();

        public IList<EntityMap> Entities { get { return m_entities; } }

        /// <summary>
        /// Reads the mapping named by mappingFile: an embedded resource of that name in the assembly that created the
        /// ObjectSpace, else a file (as given, then beside the application), else an embedded resource of that name in
        /// any loaded assembly.
        /// </summary>
        public static MappingSet Load(string mappingFile, Assembly caller)
        {
            if (string.IsNullOrEmpty(mappingFile))
            {
                throw new ArgumentException("A mapping file name is required", "mappingFile");
            }

            Assembly owner;
            string text = ReadMappingText(mappingFile, caller, out owner);
            var mapping = new MappingSet();
            mapping.Parse(XDocument.Parse(text), owner, mappingFile);
            return mapping;
        }

        private static string ReadMappingText(string mappingFile, Assembly caller, out Assembly owner)
        {
            owner = caller;
            string text = ReadResource(caller, mappingFile);
            if (text != null)
            {
                return text;
            }

            var paths = new List<string> { mappingFile };
            if (!Path.IsPathRooted(mappingFile))
            {
                paths.Add(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, mappingFile));
            }
            foreach (string path in paths)
            {
                if (File.Exists(path))
                {
                    owner = null;
                    return File.ReadAllText(path);
                }
            }

            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                text = ReadResource(assembly, mappingFile);
                if (text != null)
                {
                    owner = assembly;
                    return text;
                }
            }

            throw new FileNotFoundException("Wilson.ORMapper: mapping '" + mappingFile
                + "' is neither an embedded resource of a loaded assembly nor a file", mappingFile);
        }

        private static string ReadResource(Assembly assembly, string name)
        {
            if (assembly == null || assembly.IsDynamic)
            {
                return null;
            }
            string[] names;
            try
            {
                names = assembly.GetManifestResourceNames();
            }
            catch (NotSupportedException)
            {
                return null;
            }
            string found = names.FirstOrDefault(n => n == name)
                ?? names.FirstOrDefault(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            if (found == null)
            {
                return null;
            }
            using (Stream stream = assembly.GetManifestResourceStream(found))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        private void Parse(XDocument document, Assembly owner, string source)
        {
            XElement root = document.Root;
            if (root == null || root.Name.LocalName != "mappings")
            {
                throw new FormatException("Wilson.ORMapper: " + source + ": the root element must be <mappings>");
            }

            foreach (XElement element in root.Elements().Where(e => e.Name.LocalName == "entity"))
            {
                var entity = new EntityMap
                {
                    Type = ResolveType(Required(element, "type", source), owner, source),
                    Table = Required(element, "table", source),
                };

                string keyType = Optional(element, "keyType") ?? "Auto";
                if (string.Equals(keyType, "Auto", StringComparison.OrdinalIgnoreCase))
                {
                    entity.KeyType = KeyType.Auto;
                }
                else if (string.Equals(keyType, "User", StringComparison.OrdinalIgnoreCase))
                {
                    entity.KeyType = KeyType.User;
                }
                else
                {
                    throw new FormatException("Wilson.ORMapper: " + source + ": " + entity.Type.FullName
                        + ": keyType '" + keyType + "' is not supported (Auto or User)");
                }

                foreach (XElement a in element.Elements().Where(e => e.Name.LocalName == "attribute"))
                {
                    var attribute = new AttributeMap
                    {
                        Member = Required(a, "member", source),
                        Field = Optional(a, "field") ?? Required(a, "member", source),
                        PersistType = ParsePersistType(Optional(a, "persistType"), source),
                    };
                    attribute.MemberType = Members.FindMemberType(entity.Type, attribute.Member);
                    entity.Attributes.Add(attribute);
                }

                string keyMember = Required(element, "keyMember", source);
                entity.Key = entity.Attributes.FirstOrDefault(a => a.Member == keyMember);
                if (entity.Key == null)
                {
                    throw new FormatException("Wilson.ORMapper: " + source + ": " + entity.Type.FullName
                        + ": the key member '" + keyMember + "' must be listed as an <attribute> with its field");
                }

                foreach (XElement r in element.Elements().Where(e => e.Name.LocalName == "relation"))
                {
                    string relationship = Required(r, "relationship", source);
                    if (!string.Equals(relationship, "ManyToMany", StringComparison.OrdinalIgnoreCase))
                    {
                        throw new NotSupportedException("Wilson.ORMapper: " + source + ": " + entity.Type.FullName
                            + ": only ManyToMany relations are supported, not " + relationship);
                    }
                    var relation = new RelationMap
                    {
                        Owner = entity,
                        Member = Required(r, "member", source),
                        TypeName = Required(r, "type", source),
                        Table = Required(r, "table", source),
                        Field = Required(r, "field", source),
                        ManyToField = Required(r, "manyToField", source),
                    };
                    relation.MemberType = Members.FindMemberType(entity.Type, relation.Member);
                    entity.Relations.Add(relation);
                }

                m_entities.Add(entity);
            }

            foreach (RelationMap relation in m_entities.SelectMany(e => e.Relations))
            {
                Type target = ResolveType(relation.TypeName, owner, source);
                relation.Target = m_entities.FirstOrDefault(e => e.Type == target);
                if (relation.Target == null)
                {
                    throw new FormatException("Wilson.ORMapper: " + source + ": relation " + relation.Owner.Type.FullName
                        + "." + relation.Member + " names " + relation.TypeName + ", which has no <entity>");
                }
            }
        }

        private static PersistType ParsePersistType(string value, string source)
        {
            if (value == null)
            {
                return PersistType.Persist;
            }
            PersistType result;
            if (Enum.TryParse(value, true, out result))
            {
                return result;
            }
            throw new FormatException("Wilson.ORMapper: " + source + ": persistType '" + value
                + "' is not supported (Persist, ReadOnly or Concurrent)");
        }

        private static string Required(XElement element, string name, string source)
        {
            string value = Optional(element, name);
            if (string.IsNullOrEmpty(value))
            {
                throw new FormatException("Wilson.ORMapper: " + source + ": <" + element.Name.LocalName
                    + "> needs the attribute '" + name + "'");
            }
            return value;
        }

        private static string Optional(XElement element, string name)
        {
            XAttribute attribute = element.Attribute(name);
            return attribute == null ? null : attribute.Value.Trim();
        }

        private static Type ResolveType(string name, Assembly owner, string source)
        {
            Type type = Type.GetType(name, false);
            if (type == null && owner != null)
            {
                type = owner.GetType(name, false);
            }
            if (type == null)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = assembly.GetType(name, false);
                    if (type != null)
                    {
                        break;
                    }
                }
            }
            if (type == null)
            {
                throw new TypeLoadException("Wilson.ORMapper: " + source + ": type '" + name + "' not found in the loaded assemblies");
            }
            return type;
        }

        /// <summary>The entity that maps an object of this type: the type itself, its nearest mapped base, or else
        /// the one mapped class derived from it.</summary>
        public EntityMap ForObjectType(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                EntityMap exact = m_entities.FirstOrDefault(e => e.Type == t);
                if (exact != null)
                {
                    return exact;
                }
            }
            return Derived(type);
        }

        /// <summary>The entity that answers a request for objects of this type: the type itself, else the one mapped
        /// class derived from it.</summary>
        public EntityMap ForRequestedType(Type type)
        {
            return m_entities.FirstOrDefault(e => e.Type == type) ?? Derived(type);
        }

        private EntityMap Derived(Type type)
        {
            List<EntityMap> derived = m_entities.Where(e => type.IsAssignableFrom(e.Type)).ToList();
            if (derived.Count == 1)
            {
                return derived[0];
            }
            if (derived.Count == 0)
            {
                throw new InvalidOperationException("Wilson.ORMapper: no entity in the mapping maps " + type.FullName);
            }
            throw new InvalidOperationException("Wilson.ORMapper: several entities map " + type.FullName + ": "
                + string.Join(", ", derived.Select(e => e.Type.FullName)));
        }
    }
}
