// Stand-in for Spring.NET written for this project (Spring.NET is not served here): turns the type names
// written in object definition files into types.
//
// Accepted forms:
//   "Full.Type.Name, AssemblyName"                      (assembly loaded by name, or from the app base directory)
//   "Full.Type.Name"                                    (searched in the loaded assemblies, then in assemblies named
//                                                        after the namespace's prefixes, then in the app base directory)
//   "Outer+Nested, Assembly", "Name[]", C# aliases ("int", "string", ...)
//   Spring's generic notation: "Ns.Name<int>, Assembly", "Ns.Name<A.B, C.D>", "Ns.Name<A.B<C>, [E.F, Asm]>",
//                              open "Dictionary<,>" (a type argument in [ ] may carry its own assembly)
//   CLR notation: "Ns.Name`2[[A.B, Asm],[C.D, Asm]], Assembly" and "Ns.Name`1[A.B]"
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Spring.Objects.Factory.Support
{
    internal static class TypeResolver
    {
        private static readonly ConcurrentDictionary<string, Type> Cache = new ConcurrentDictionary<string, Type>(StringComparer.Ordinal);

        private static readonly Dictionary<string, Type> Aliases = new Dictionary<string, Type>(StringComparer.Ordinal)
        {
            { "bool", typeof(bool) }, { "byte", typeof(byte) }, { "sbyte", typeof(sbyte) }, { "char", typeof(char) },
            { "short", typeof(short) }, { "ushort", typeof(ushort) }, { "int", typeof(int) }, { "uint", typeof(uint) },
            { "long", typeof(long) }, { "ulong", typeof(ulong) }, { "float", typeof(float) }, { "double", typeof(double) },
            { "decimal", typeof(decimal) }, { "string", typeof(string) }, { "object", typeof(object) },
            { "DateTime", typeof(DateTime) }, { "TimeSpan", typeof(TimeSpan) }, { "Guid", typeof(Guid) },
            { "Type", typeof(Type) }, { "Uri", typeof(Uri) },
        };

        /// <summary>Resolves a type name; throws TypeLoadException with a clear message when it cannot.</summary>
        public static Type Resolve(string typeName)
        {
            if (string.IsNullOrWhiteSpace(typeName))
            {
                throw new TypeLoadException("A type name is empty.");
            }

            return Cache.GetOrAdd(typeName.Trim(), ResolveUncached);
        }

        private static Type ResolveUncached(string text)
        {
            if (Aliases.TryGetValue(text, out Type alias))
            {
                return alias;
            }

            int comma = TopLevelIndexOf(text, ',');
            string typePart = (comma < 0 ? text : text.Substring(0, comma)).Trim();
            string assemblyPart = comma < 0 ? null : text.Substring(comma + 1).Trim();
            if (assemblyPart != null && assemblyPart.Length == 0)
            {
                assemblyPart = null;
            }

            // Array suffixes, in either notation: "Name[]", "Name<int>[]", "Name[], Asm".
            if (typePart.EndsWith("[]", StringComparison.Ordinal))
            {
                string element = typePart.Substring(0, typePart.Length - 2);
                Type elementType = Resolve(assemblyPart == null ? element : element + ", " + assemblyPart);
                return elementType.MakeArrayType();
            }

            if (typePart.IndexOf('<') >= 0)
            {
                return ResolveSpringGeneric(text, typePart, assemblyPart);
            }

            if (assemblyPart == null && Aliases.TryGetValue(typePart, out alias))
            {
                return alias;
            }

            // Plain names and CLR notation (which may name assemblies inside [[ ]]): let the runtime parse it,
            // loading assemblies and finding assembly-less names our way.
            Type type = null;
            Exception failure = null;
            try
            {
                type = Type.GetType(text, LoadAssemblyForParser, FindTypeForParser, false);
            }
            catch (Exception ex) when (!(ex is OutOfMemoryException))
            {
                failure = ex;
            }

            if (type == null)
            {
                string where = assemblyPart == null
                    ? "in any loaded assembly or in the application directory '" + AppDomain.CurrentDomain.BaseDirectory + "'"
                    : (LoadAssembly(assemblyPart) == null
                        ? "because assembly '" + assemblyPart + "' cannot be loaded (looked in the loaded assemblies and in '" + AppDomain.CurrentDomain.BaseDirectory + "')"
                        : "in assembly '" + assemblyPart + "'");
                throw new TypeLoadException("Cannot find type '" + text + "' " + where + "."
                                            + (failure == null ? string.Empty : " " + failure.Message), failure);
            }

            return type;
        }

        // "Ns.Name<A, B<C>>, Asm" -> Ns.Name`2 from Asm, closed over A and B<C>.
        private static Type ResolveSpringGeneric(string text, string typePart, string assemblyPart)
        {
            int open = typePart.IndexOf('<');
            int close = typePart.LastIndexOf('>');
            if (close < open)
            {
                throw new TypeLoadException("Type name '" + text + "' has a '<' without a matching '>'.");
            }

            string baseName = typePart.Substring(0, open).Trim();
            string suffix = typePart.Substring(close + 1).Trim();
            if (suffix.Length != 0)
            {
                throw new TypeLoadException("Type name '" + text + "' has unexpected text '" + suffix + "' after its type arguments.");
            }

            List<string> arguments = SplitTopLevel(typePart.Substring(open + 1, close - open - 1), ',');
            bool open_ = arguments.All(a => a.Trim().Length == 0);
            var argumentTypes = new Type[arguments.Count];
            if (!open_)
            {
                for (int i = 0; i < arguments.Count; i++)
                {
                    string argument = arguments[i].Trim();
                    if (argument.StartsWith("[", StringComparison.Ordinal) && argument.EndsWith("]", StringComparison.Ordinal))
                    {
                        argument = argument.Substring(1, argument.Length - 2).Trim();
                    }

                    if (argument.Length == 0)
                    {
                        throw new TypeLoadException("Type name '" + text + "' mixes given and missing type arguments.");
                    }

                    argumentTypes[i] = Resolve(argument);
                }
            }

            string definitionName = baseName + "`" + arguments.Count.ToString(System.Globalization.CultureInfo.InvariantCulture);
            Type definition = Resolve(assemblyPart == null ? definitionName : definitionName + ", " + assemblyPart);
            if (open_)
            {
                return definition;
            }

            try
            {
                return definition.MakeGenericType(argumentTypes);
            }
            catch (ArgumentException ex)
            {
                throw new TypeLoadException("Cannot close generic type '" + definition.FullName + "' over ("
                                            + string.Join(", ", argumentTypes.Select(t => t.FullName)) + "): " + ex.Message, ex);
            }
        }

        private static Assembly LoadAssemblyForParser(AssemblyName name)
        {
            return LoadAssembly(name.FullName) ?? LoadAssembly(name.Name);
        }

        private static Type FindTypeForParser(Assembly assembly, string name, bool ignoreCase)
        {
            if (assembly != null)
            {
                return assembly.GetType(name, false, ignoreCase);
            }

            return FindWithoutAssembly(name);
        }

        /// <summary>A type named without its assembly: loaded assemblies, then assemblies named after the
        /// namespace's prefixes (Evtenia.Management.Common.X -> Evtenia.Management.Common, ...), then every
        /// assembly in the application directory.</summary>
        private static Type FindWithoutAssembly(string name)
        {
            Type type = SearchLoaded(name);
            if (type != null)
            {
                return type;
            }

            string prefix = name;
            int dot;
            while ((dot = prefix.LastIndexOf('.')) > 0)
            {
                prefix = prefix.Substring(0, dot);
                Assembly assembly = LoadAssembly(prefix);
                type = assembly?.GetType(name, false);
                if (type != null)
                {
                    return type;
                }
            }

            foreach (string file in AssemblyFilesInBaseDirectory())
            {
                try
                {
                    AssemblyName assemblyName = AssemblyName.GetAssemblyName(file);
                    Assembly assembly = LoadAssembly(assemblyName.Name) ?? Assembly.LoadFrom(file);
                    type = assembly.GetType(name, false);
                    if (type != null)
                    {
                        return type;
                    }
                }
                catch (Exception ex) when (ex is BadImageFormatException || ex is IOException || ex is System.Security.SecurityException)
                {
                    // Not a managed assembly, or not loadable: not where the type is.
                }
            }

            return null;
        }

        private static Type SearchLoaded(string name)
        {
            Type type = typeof(object).Assembly.GetType(name, false) ?? typeof(Uri).Assembly.GetType(name, false);
            if (type != null)
            {
                return type;
            }

            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                {
                    continue;
                }

                type = assembly.GetType(name, false);
                if (type != null)
                {
                    return type;
                }
            }

            return null;
        }

        private static IEnumerable<string> AssemblyFilesInBaseDirectory()
        {
            string directory = AppDomain.CurrentDomain.BaseDirectory;
            if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
            {
                return Enumerable.Empty<string>();
            }

            return Directory.GetFiles(directory, "*.dll").Concat(Directory.GetFiles(directory, "*.exe")).OrderBy(f => f, StringComparer.Ordinal);
        }

        /// <summary>An assembly by (simple or full) name: already loaded, by the runtime's probing, or as
        /// name.dll / name.exe in the application directory. Null when none of these works.</summary>
        public static Assembly LoadAssembly(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }

            name = name.Trim();
            string simpleName;
            try
            {
                simpleName = new AssemblyName(name).Name;
            }
            catch (Exception ex) when (ex is ArgumentException || ex is FileLoadException)
            {
                return null;
            }

            foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (string.Equals(loaded.GetName().Name, simpleName, StringComparison.OrdinalIgnoreCase))
                {
                    return loaded;
                }
            }

            try
            {
                return Assembly.Load(name);
            }
            catch (Exception ex) when (ex is FileNotFoundException || ex is FileLoadException || ex is BadImageFormatException)
            {
            }

            string directory = AppDomain.CurrentDomain.BaseDirectory ?? string.Empty;
            foreach (string extension in new[] { ".dll", ".exe" })
            {
                string path = Path.Combine(directory, simpleName + extension);
                if (File.Exists(path))
                {
                    try
                    {
                        return Assembly.LoadFrom(path);
                    }
                    catch (Exception ex) when (ex is FileLoadException || ex is BadImageFormatException)
                    {
                    }
                }
            }

            return null;
        }

        /// <summary>Index of the first <paramref name="separator"/> outside &lt; &gt; and [ ], or -1.</summary>
        private static int TopLevelIndexOf(string text, char separator)
        {
            int depth = 0;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '<' || c == '[')
                {
                    depth++;
                }
                else if (c == '>' || c == ']')
                {
                    depth--;
                }
                else if (c == separator && depth == 0)
                {
                    return i;
                }
            }

            return -1;
        }

        private static List<string> SplitTopLevel(string text, char separator)
        {
            var parts = new List<string>();
            int start = 0;
            int depth = 0;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '<' || c == '[')
                {
                    depth++;
                }
                else if (c == '>' || c == ']')
                {
                    depth--;
                }
                else if (c == separator && depth == 0)
                {
                    parts.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            }

            parts.Add(text.Substring(start));
            return parts;
        }
    }
}
