// Stand-in for Spring.NET written for this project (Spring.NET is not served here): turns the type names
// written in object definition files into types.
//
// Accepted forms:
//   "Full.Type.Name, AssemblyName"                      (assembly loaded by name)
//   "Full.Type.Name"                                    (searched in the loaded assemblies, then in the assemblies
//                                                        of the application directory)
//   "Outer+Nested, Assembly", "Name[]", C# aliases ("int", "string", ...)
//   Spring's generic notation: "Ns.Name<int>, Assembly", "Ns.Name<A.B, C.D>", "Ns.Name<A.B<C>, [E.F, Asm]>"
//                              (a type argument in [ ] may carry its own assembly)
//   CLR notation: "Ns.Name`2[[A.B, Asm],[C.D, Asm]], Assembly" and "Ns.Name`1[A.B]"
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Spring.Objects.Factory.Support
{
    internal static class TypeResolver
    {
        private static readonly Dictionary<string, Type> Aliases = new Dictionary<string, Type>(StringComparer.Ordinal)
        {
            { "bool", typeof(bool) }, { "byte", typeof(byte) }, { "sbyte", typeof(sbyte) }, { "char", typeof(char) },
            { "short", typeof(short) }, { "ushort", typeof(ushort) }, { "int", typeof(int) }, { "uint", typeof(uint) },
            { "long", typeof(long) }, { "ulong", typeof(ulong) }, { "float", typeof(float) }, { "double", typeof(double) },
            { "decimal", typeof(decimal) }, { "string", typeof(string) }, { "object", typeof(object) },
        };

        /// <summary>Resolves a type name; throws TypeLoadException with a clear message when it cannot.</summary>
        public static Type Resolve(string text)
        {
            text = text.Trim();
            if (Aliases.TryGetValue(text, out Type alias))
            {
                return alias;
            }

            List<string> parts = SplitTopLevel(text, ',', 2);
            string typePart = parts[0].Trim();
            string assemblyPart = parts.Count > 1 ? parts[1].Trim() : null;

            // "Name<int>[]" (and "Name[]" alike).
            if (typePart.EndsWith("[]", StringComparison.Ordinal))
            {
                string element = typePart.Substring(0, typePart.Length - 2);
                return Resolve(assemblyPart == null ? element : element + ", " + assemblyPart).MakeArrayType();
            }

            if (typePart.IndexOf('<') >= 0)
            {
                return ResolveSpringGeneric(text, typePart, assemblyPart);
            }

            // Plain names and CLR notation (which may name assemblies inside [[ ]]): the runtime parses it, with
            // assemblies loaded and assembly-less names found our way.
            Type type = null;
            Exception failure = null;
            try
            {
                type = Type.GetType(text, name => LoadAssembly(name.FullName) ?? LoadAssembly(name.Name),
                                    (assembly, name, ignoreCase) => assembly != null ? assembly.GetType(name, false, ignoreCase) : FindWithoutAssembly(name), false);
            }
            catch (Exception ex) when (!(ex is OutOfMemoryException))
            {
                failure = ex;
            }

            if (type == null)
            {
                string where = assemblyPart == null ? "in any loaded assembly or in the application directory"
                               : LoadAssembly(assemblyPart) == null ? "because assembly '" + assemblyPart + "' cannot be loaded"
                               : "in assembly '" + assemblyPart + "'";
                throw new TypeLoadException("Cannot find type '" + text + "' " + where + "." + (failure == null ? string.Empty : " " + failure.Message), failure);
            }

            return type;
        }

        // "Ns.Name<A, B<C>>, Asm" -> Ns.Name`2 from Asm, closed over A and B<C>.
        private static Type ResolveSpringGeneric(string text, string typePart, string assemblyPart)
        {
            int open = typePart.IndexOf('<');
            if (!typePart.EndsWith(">", StringComparison.Ordinal))
            {
                throw new TypeLoadException("Type name '" + text + "' does not end its type arguments with '>'.");
            }

            List<string> arguments = SplitTopLevel(typePart.Substring(open + 1, typePart.Length - open - 2), ',', int.MaxValue);
            var argumentTypes = new Type[arguments.Count];
            for (int i = 0; i < arguments.Count; i++)
            {
                string argument = arguments[i].Trim();
                if (argument.StartsWith("[", StringComparison.Ordinal) && argument.EndsWith("]", StringComparison.Ordinal))
                {
                    argument = argument.Substring(1, argument.Length - 2);
                }

                argumentTypes[i] = Resolve(argument);
            }

            string definitionName = typePart.Substring(0, open).Trim() + "`" + arguments.Count;
            Type definition = Resolve(assemblyPart == null ? definitionName : definitionName + ", " + assemblyPart);
            try
            {
                return definition.MakeGenericType(argumentTypes);
            }
            catch (ArgumentException ex)
            {
                throw new TypeLoadException("Cannot close generic type '" + definition.FullName + "' over the type arguments of '" + text + "': " + ex.Message, ex);
            }
        }

        /// <summary>A type named without its assembly: the loaded assemblies, then every assembly in the
        /// application directory.</summary>
        private static Type FindWithoutAssembly(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.IsDynamic ? null : assembly.GetType(name, false);
                if (type != null)
                {
                    return type;
                }
            }

            string directory = AppDomain.CurrentDomain.BaseDirectory;
            var files = new List<string>(Directory.GetFiles(directory, "*.dll"));
            files.AddRange(Directory.GetFiles(directory, "*.exe"));
            foreach (string file in files)
            {
                try
                {
                    Type type = LoadAssembly(AssemblyName.GetAssemblyName(file).FullName)?.GetType(name, false);
                    if (type != null)
                    {
                        return type;
                    }
                }
                catch (BadImageFormatException)
                {
                    // Not a managed assembly: not where the type is.
                }
            }

            return null;
        }

        /// <summary>An assembly by (simple or full) name: already loaded, or by the runtime's probing. Null when
        /// neither works.</summary>
        private static Assembly LoadAssembly(string name)
        {
            string simpleName = name.Split(',')[0].Trim();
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
                return null;
            }
        }

        /// <summary>Splits <paramref name="text"/> at the <paramref name="separator"/>s outside &lt; &gt; and [ ],
        /// into at most <paramref name="count"/> parts.</summary>
        private static List<string> SplitTopLevel(string text, char separator, int count)
        {
            var parts = new List<string>();
            int start = 0;
            int depth = 0;
            for (int i = 0; i < text.Length && parts.Count < count - 1; i++)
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
