// Stand-in for Spring.NET written for this project (Spring.NET is not served here): the container.
// Builds objects from the definitions in Spring.NET-format XML files (see ObjectDefinitionReader.cs):
// - singletons (the default) are created once; those not marked lazy-init="true" are created when the
//   context is created, in the order they are defined; prototypes (singleton="false" / scope="prototype")
//   are created anew on every GetObject and every reference;
// - constructors of any visibility are chosen by argument count, names/indexes and how well the arguments'
//   types fit; properties (and, when there is no property, fields) of any visibility are set;
// - a singleton is made visible to references before its properties are set, so singletons may refer to
//   each other in a cycle through properties (a cycle through constructors is an error);
// - after the properties: IObjectFactoryAware.ObjectFactory, IApplicationContextAware.ApplicationContext,
//   IInitializingObject.AfterPropertiesSet(), then the init-method;
// - Dispose disposes (or calls the destroy-method of) the singletons and their inner objects, in reverse
//   order of creation.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Spring.Objects.Factory;
using Spring.Objects.Factory.Support;

namespace Spring.Context.Support
{
    public class XmlApplicationContext : IApplicationContext
    {
        private const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private readonly ObjectDefinitionRegistry registry = new ObjectDefinitionRegistry();
        private readonly ConcurrentDictionary<string, object> singletons = new ConcurrentDictionary<string, object>(StringComparer.Ordinal);
        private readonly Dictionary<string, object> earlySingletons = new Dictionary<string, object>(StringComparer.Ordinal);
        private readonly HashSet<string> singletonsInCreation = new HashSet<string>(StringComparer.Ordinal);
        private readonly HashSet<ObjectDefinition> prototypesInCreation = new HashSet<ObjectDefinition>();
        private readonly List<string> creationPath = new List<string>();
        private readonly List<KeyValuePair<object, ObjectDefinition>> disposables = new List<KeyValuePair<object, ObjectDefinition>>();
        private readonly object sync = new object();
        private volatile bool disposed;

        /// <summary>
        /// Reads the object definition files (later files override objects of the same name defined by
        /// earlier ones) and creates the singletons that are not lazy.
        /// </summary>
        /// <param name="resourcePaths">"file://~/Objects.xml", "file://Objects.xml", "Objects.xml", absolute
        /// paths, "assembly://Asm/Ns/Objects.xml" or "config://spring/objects".</param>
        public XmlApplicationContext(params string[] resourcePaths)
            : this(true, resourcePaths)
        {
        }

        internal XmlApplicationContext(bool refresh, string[] resourcePaths)
        {
            if (resourcePaths == null || resourcePaths.Length == 0)
            {
                throw new ArgumentException("At least one object definition resource is needed.", nameof(resourcePaths));
            }

            ResourcePaths = (string[])resourcePaths.Clone();
            var reader = new ObjectDefinitionReader(registry);
            foreach (string path in resourcePaths)
            {
                reader.LoadResource(path);
            }

            if (refresh)
            {
                Refresh();
            }
        }

        /// <summary>Raised once, when the context is disposed.</summary>
        internal event EventHandler Disposed;

        internal string[] ResourcePaths { get; }

        /// <summary>Creates the singletons that are not lazy; on failure disposes what was created and rethrows.</summary>
        internal void Refresh()
        {
            try
            {
                foreach (string name in registry.Order.ToList())
                {
                    ObjectDefinition definition = registry.Definitions[name];
                    if (definition.Singleton && !definition.LazyInit)
                    {
                        GetObject(name);
                    }
                }
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public bool ContainsObject(string name)
        {
            return registry.Canonical(name) != null;
        }

        public object GetObject(string name)
        {
            if (disposed)
            {
                throw new ObjectDisposedException(GetType().Name, "The application context has been disposed; object '" + name + "' cannot be obtained from it.");
            }

            string canonical = registry.Canonical(name)
                               ?? throw new NoSuchObjectDefinitionException(name, "No object named '" + name + "' is defined (resources: "
                                                                                   + string.Join(", ", ResourcePaths) + ").");
            if (singletons.TryGetValue(canonical, out object existing))
            {
                return existing;
            }

            lock (sync)
            {
                return GetObjectLocked(canonical);
            }
        }

        private object GetObjectLocked(string name)
        {
            string canonical = registry.Canonical(name)
                               ?? throw new NoSuchObjectDefinitionException(name, "No object named '" + name + "' is defined (resources: "
                                                                                   + string.Join(", ", ResourcePaths) + ").");
            ObjectDefinition definition = registry.Definitions[canonical];
            if (!definition.Singleton)
            {
                return Create(definition, canonical, false);
            }

            if (singletons.TryGetValue(canonical, out object instance) || earlySingletons.TryGetValue(canonical, out instance))
            {
                return instance;
            }

            if (singletonsInCreation.Contains(canonical))
            {
                throw new ObjectCurrentlyInCreationException(canonical, "Object '" + canonical + "' is asked for while its constructor arguments are being made: "
                                                                        + "a circular reference through constructor arguments (" + string.Join(" -> ", creationPath)
                                                                        + " -> " + canonical + "). Break the cycle with a property.");
            }

            singletonsInCreation.Add(canonical);
            try
            {
                instance = Create(definition, canonical, true);
                singletons[canonical] = instance;
                return instance;
            }
            finally
            {
                singletonsInCreation.Remove(canonical);
                earlySingletons.Remove(canonical);
            }
        }

        /// <summary>Creates, wires and initialises one object. <paramref name="ownedBySingleton"/>: it is a
        /// singleton or an inner object of one, so Dispose must dispose it.</summary>
        private object Create(ObjectDefinition definition, string name, bool ownedBySingleton)
        {
            string label = name ?? "(inner " + definition.TypeName + ")";
            if (!definition.Singleton && !prototypesInCreation.Add(definition))
            {
                throw new ObjectCurrentlyInCreationException(name, "Prototype " + definition.Describe() + " refers back to itself ("
                                                                   + string.Join(" -> ", creationPath) + " -> " + label + ").");
            }

            creationPath.Add(label);
            try
            {
                foreach (string dependency in definition.DependsOn)
                {
                    GetObjectLocked(dependency);
                }

                Type type = definition.ResolvedType ?? (definition.ResolvedType = TypeResolver.Resolve(definition.TypeName));
                if (type.IsAbstract || type.IsInterface || type.ContainsGenericParameters)
                {
                    throw new InvalidOperationException("Type " + type + " cannot be created (it is abstract, an interface or an open generic type).");
                }

                object instance = Construct(definition, type, ownedBySingleton);
                if (definition.Singleton && name != null)
                {
                    earlySingletons[name] = instance;
                }

                foreach (PropertySpec property in definition.Properties)
                {
                    SetMember(instance, type, property, ownedBySingleton);
                }

                if (instance is IObjectFactoryAware factoryAware)
                {
                    factoryAware.ObjectFactory = this;
                }

                if (instance is IApplicationContextAware contextAware)
                {
                    contextAware.ApplicationContext = this;
                }

                if (instance is IInitializingObject initializing)
                {
                    initializing.AfterPropertiesSet();
                }

                if (definition.InitMethod != null)
                {
                    Invoke(instance, type, definition.InitMethod, "init-method");
                }

                if (ownedBySingleton && (instance is IDisposable || definition.DestroyMethod != null))
                {
                    disposables.Add(new KeyValuePair<object, ObjectDefinition>(instance, definition));
                }

                return instance;
            }
            catch (Exception ex) when (!(ex is ObjectCurrentlyInCreationException))
            {
                Exception cause = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                throw new ObjectCreationException(name, "Error creating " + definition.Describe() + ": " + cause.Message, cause);
            }
            finally
            {
                creationPath.RemoveAt(creationPath.Count - 1);
                if (!definition.Singleton)
                {
                    prototypesInCreation.Remove(definition);
                }
            }
        }

        private object Construct(ObjectDefinition definition, Type type, bool ownedBySingleton)
        {
            List<ConstructorArgumentSpec> specs = definition.ConstructorArguments;
            ConstructorInfo[] constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (specs.Count == 0)
            {
                ConstructorInfo parameterless = constructors.FirstOrDefault(c => c.GetParameters().Length == 0);
                if (parameterless != null)
                {
                    return parameterless.Invoke(null);
                }

                if (type.IsValueType)
                {
                    return Activator.CreateInstance(type);
                }

                throw new InvalidOperationException("Type " + type + " has no parameterless constructor and the definition gives no constructor-arg.");
            }

            var values = new object[specs.Count];
            for (int i = 0; i < specs.Count; i++)
            {
                values[i] = Resolve(specs[i].Value, ownedBySingleton);
            }

            ConstructorInfo best = null;
            object[] bestArguments = null;
            int bestCost = int.MaxValue;
            var tied = new List<ConstructorInfo>();
            var rejections = new List<string>();
            foreach (ConstructorInfo constructor in constructors)
            {
                ParameterInfo[] parameters = constructor.GetParameters();
                if (parameters.Length != specs.Count)
                {
                    continue;
                }

                string why = TryBind(parameters, specs, values, out object[] arguments, out int cost);
                if (why != null)
                {
                    rejections.Add(Signature(constructor) + ": " + why);
                    continue;
                }

                if (cost < bestCost)
                {
                    best = constructor;
                    bestArguments = arguments;
                    bestCost = cost;
                    tied.Clear();
                    tied.Add(constructor);
                }
                else if (cost == bestCost)
                {
                    tied.Add(constructor);
                }
            }

            if (best == null)
            {
                throw new InvalidOperationException("No constructor of " + type + " takes the " + specs.Count + " constructor-arg(s) given"
                                                    + (rejections.Count == 0 ? " (none has " + specs.Count + " parameters)." : ": " + string.Join("; ", rejections)));
            }

            if (tied.Count > 1)
            {
                throw new InvalidOperationException("The constructor-args fit several constructors of " + type + " equally well: "
                                                    + string.Join(", ", tied.Select(Signature)) + ". Give index/name/type to choose one.");
            }

            return best.Invoke(bestArguments);
        }

        /// <summary>Places the arguments on the parameters (index, then name, then the rest in order) and
        /// converts them. Returns null on success, else why this constructor does not fit.</summary>
        private static string TryBind(ParameterInfo[] parameters, List<ConstructorArgumentSpec> specs, object[] values, out object[] arguments, out int cost)
        {
            arguments = new object[parameters.Length];
            cost = 0;
            var slotOf = new int[specs.Count];
            var taken = new bool[parameters.Length];
            for (int i = 0; i < specs.Count; i++)
            {
                slotOf[i] = -1;
                if (specs[i].Index.HasValue)
                {
                    int index = specs[i].Index.Value;
                    if (index >= parameters.Length)
                    {
                        return "constructor-arg index " + index + " is out of range";
                    }

                    if (taken[index])
                    {
                        return "two constructor-args have index " + index;
                    }

                    slotOf[i] = index;
                    taken[index] = true;
                }
                else if (specs[i].Name != null)
                {
                    int index = Array.FindIndex(parameters, p => p.Name == specs[i].Name);
                    if (index < 0)
                    {
                        return "no parameter is named '" + specs[i].Name + "'";
                    }

                    if (taken[index])
                    {
                        return "parameter '" + specs[i].Name + "' is given twice";
                    }

                    slotOf[i] = index;
                    taken[index] = true;
                }
            }

            int next = 0;
            for (int i = 0; i < specs.Count; i++)
            {
                if (slotOf[i] >= 0)
                {
                    continue;
                }

                while (taken[next])
                {
                    next++;
                }

                slotOf[i] = next;
                taken[next] = true;
            }

            for (int i = 0; i < specs.Count; i++)
            {
                ParameterInfo parameter = parameters[slotOf[i]];
                if (specs[i].TypeName != null)
                {
                    Type wanted;
                    try
                    {
                        wanted = TypeResolver.Resolve(specs[i].TypeName);
                    }
                    catch (TypeLoadException ex)
                    {
                        return ex.Message;
                    }

                    if (parameter.ParameterType != wanted)
                    {
                        return "parameter '" + parameter.Name + "' is a " + parameter.ParameterType + ", not the " + wanted + " that type=\"" + specs[i].TypeName + "\" asks for";
                    }
                }

                if (!ValueConverter.TryConvert(values[i], parameter.ParameterType, out object converted, out int oneCost, out string error))
                {
                    return "parameter '" + parameter.Name + "': " + error;
                }

                arguments[slotOf[i]] = converted;
                cost += oneCost;
            }

            return null;
        }

        private static string Signature(MethodBase method)
        {
            return method.DeclaringType.Name + "(" + string.Join(", ", method.GetParameters().Select(p => p.ParameterType.Name + " " + p.Name)) + ")";
        }

        /// <summary>Sets a property (any visibility, declared here or in a base class), or, when there is no
        /// settable property of that name, a field of that name (also "_name", "m_name", any case, and the
        /// backing field of a get-only auto-property).</summary>
        private void SetMember(object instance, Type type, PropertySpec property, bool ownedBySingleton)
        {
            string name = property.Name;
            PropertyInfo info = FindProperty(type, name, StringComparison.Ordinal) ?? FindProperty(type, name, StringComparison.OrdinalIgnoreCase);
            MethodInfo setter = info?.GetSetMethod(true);
            FieldInfo field = null;
            if (setter == null)
            {
                field = (info != null ? FindField(info.DeclaringType, "<" + info.Name + ">k__BackingField", StringComparison.Ordinal) : null)
                        ?? FindField(type, name, StringComparison.Ordinal)
                        ?? FindField(type, name, StringComparison.OrdinalIgnoreCase)
                        ?? FindField(type, "_" + name, StringComparison.OrdinalIgnoreCase)
                        ?? FindField(type, "m_" + name, StringComparison.OrdinalIgnoreCase);
                if (field == null)
                {
                    throw new InvalidOperationException("Type " + type + " has no " + (info != null ? "setter for property" : "property or field") + " '" + name
                                                        + "' (<property> at " + property.Location + ").");
                }
            }

            Type memberType = setter != null ? info.PropertyType : field.FieldType;
            object value = Resolve(property.Value, ownedBySingleton);
            if (!ValueConverter.TryConvert(value, memberType, out object converted, out _, out string error))
            {
                throw new InvalidOperationException("Cannot set " + (setter != null ? "property" : "field") + " '" + name + "' of type " + memberType
                                                    + " (<property> at " + property.Location + "): " + error);
            }

            if (setter != null)
            {
                setter.Invoke(instance, new[] { converted });
            }
            else
            {
                field.SetValue(instance, converted);
            }
        }

        private static PropertyInfo FindProperty(Type type, string name, StringComparison comparison)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo[] matches = t.GetProperties(InstanceMembers)
                                          .Where(p => p.GetIndexParameters().Length == 0 && string.Equals(p.Name, name, comparison))
                                          .ToArray();
                if (matches.Length > 0)
                {
                    return matches.FirstOrDefault(p => p.GetSetMethod(true) != null) ?? matches[0];
                }
            }

            return null;
        }

        private static FieldInfo FindField(Type type, string name, StringComparison comparison)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo match = t.GetFields(InstanceMembers).FirstOrDefault(f => string.Equals(f.Name, name, comparison));
                if (match != null)
                {
                    return match;
                }
            }

            return null;
        }

        private static void Invoke(object instance, Type type, string methodName, string what)
        {
            MethodInfo method = null;
            for (Type t = type; t != null && method == null; t = t.BaseType)
            {
                method = t.GetMethods(InstanceMembers).FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == 0);
            }

            if (method == null)
            {
                throw new InvalidOperationException("Type " + type + " has no parameterless method '" + methodName + "' (the " + what + ").");
            }

            method.Invoke(instance, null);
        }

        /// <summary>Turns a value written in the file into an object, a LiteralValue (text to convert later)
        /// or a managed list/dictionary (to be made into the target's collection type later).</summary>
        private object Resolve(ValueSpec spec, bool ownedBySingleton)
        {
            switch (spec)
            {
                case NullSpec _:
                    return null;
                case LiteralSpec literal:
                    if (literal.TypeName == null)
                    {
                        return new LiteralValue(literal.Text);
                    }

                    return ValueConverter.ConvertOrThrow(new LiteralValue(literal.Text), TypeResolver.Resolve(literal.TypeName));
                case RefSpec reference:
                    try
                    {
                        return GetObjectLocked(reference.ObjectName);
                    }
                    catch (NoSuchObjectDefinitionException ex)
                    {
                        throw new ObjectsException("It refers to object '" + reference.ObjectName + "', which is not defined.", ex);
                    }

                case InnerObjectSpec inner:
                    return Create(inner.Definition, null, ownedBySingleton);
                case ListSpec list:
                    Type elementType = list.ElementTypeName == null ? null : TypeResolver.Resolve(list.ElementTypeName);
                    return new ManagedList(list.Elements.Select(e => Resolve(e, ownedBySingleton)).ToList(), elementType, list.IsSet);
                case DictionarySpec dictionary:
                    Type keyType = dictionary.KeyTypeName == null ? null : TypeResolver.Resolve(dictionary.KeyTypeName);
                    Type valueType = dictionary.ValueTypeName == null ? null : TypeResolver.Resolve(dictionary.ValueTypeName);
                    var entries = new List<KeyValuePair<object, object>>();
                    foreach (KeyValuePair<ValueSpec, ValueSpec> entry in dictionary.Entries)
                    {
                        entries.Add(new KeyValuePair<object, object>(Resolve(entry.Key, ownedBySingleton), Resolve(entry.Value, ownedBySingleton)));
                    }

                    return new ManagedDictionary(entries, keyType, valueType);
                default:
                    throw new InvalidOperationException("Unknown value kind " + spec.GetType().Name + ".");
            }
        }

        /// <summary>Disposes (or calls the destroy-method of) every singleton and inner object of a singleton
        /// that was created, last created first. Errors are reported on the trace and do not stop the others.
        /// Afterwards GetObject throws ObjectDisposedException.</summary>
        public void Dispose()
        {
            List<KeyValuePair<object, ObjectDefinition>> toDispose;
            lock (sync)
            {
                if (disposed)
                {
                    return;
                }

                disposed = true;
                toDispose = new List<KeyValuePair<object, ObjectDefinition>>(disposables);
                disposables.Clear();
                toDispose.Reverse();
                singletons.Clear();
            }

            foreach (KeyValuePair<object, ObjectDefinition> item in toDispose)
            {
                try
                {
                    if (item.Value.DestroyMethod != null)
                    {
                        Invoke(item.Key, item.Key.GetType(), item.Value.DestroyMethod, "destroy-method");
                    }
                    else
                    {
                        ((IDisposable)item.Key).Dispose();
                    }
                }
                catch (Exception ex) when (!(ex is OutOfMemoryException || ex is ThreadAbortException))
                {
                    System.Diagnostics.Trace.TraceWarning("Disposing " + item.Value.Describe() + " failed: " + ex);
                }
            }

            Disposed?.Invoke(this, EventArgs.Empty);
        }
    }
}
