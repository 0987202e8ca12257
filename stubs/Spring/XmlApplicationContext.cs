// Stand-in for Spring.NET written for this project (Spring.NET is not served here): the container.
// Builds objects from the definitions in Spring.NET-format XML files (see ObjectDefinitionReader.cs):
// - singletons (the default) are created once; those not marked lazy-init="true" are created when the
//   context is created, in the order they are defined; prototypes (singleton="false" / scope="prototype")
//   are created anew on every GetObject and every reference;
// - constructors of any visibility are chosen by argument count, names/indexes/types and how well the
//   arguments' types fit; properties (and, when there is no property, fields) of any visibility are set;
// - a singleton is made visible to references before its properties are set, so singletons may refer to
//   each other in a cycle through properties (a cycle through constructors is an error);
// - after the properties: IObjectFactoryAware.ObjectFactory, IApplicationContextAware.ApplicationContext,
//   then IInitializingObject.AfterPropertiesSet();
// - Dispose disposes the IDisposable singletons and their inner objects, in reverse order of creation.
// One lock serialises all creation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Spring.Objects.Factory;
using Spring.Objects.Factory.Support;

namespace Spring.Context.Support
{
    internal sealed class XmlApplicationContext : IApplicationContext
    {
        private const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private readonly ObjectDefinitionReader reader = new ObjectDefinitionReader();
        private readonly string[] resourcePaths;
        private readonly Dictionary<string, object> singletons = new Dictionary<string, object>(StringComparer.Ordinal);
        private readonly HashSet<ObjectDefinition> inCreation = new HashSet<ObjectDefinition>();
        private readonly List<string> creationPath = new List<string>();
        private readonly List<object> disposables = new List<object>();
        private readonly object sync = new object();
        private volatile bool disposed;

        /// <summary>Reads the object definition files (later files override objects of the same name defined by
        /// earlier ones). Call <see cref="Refresh"/> next to create the singletons that are not lazy.</summary>
        public XmlApplicationContext(string[] resourcePaths)
        {
            this.resourcePaths = resourcePaths;
            foreach (string path in resourcePaths)
            {
                reader.LoadResource(path);
            }
        }

        public bool IsDisposed => disposed;

        /// <summary>Creates the singletons that are not lazy; on failure disposes what was created and rethrows.</summary>
        public void Refresh()
        {
            try
            {
                foreach (string name in reader.Order)
                {
                    ObjectDefinition definition = reader.Definitions[name];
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
            return name != null && reader.Definitions.ContainsKey(name);
        }

        public object GetObject(string name)
        {
            lock (sync)
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(GetType().Name, "The application context has been disposed; object '" + name + "' cannot be obtained from it.");
                }

                return GetObjectLocked(name);
            }
        }

        private object GetObjectLocked(string name)
        {
            if (!ContainsObject(name))
            {
                throw new NoSuchObjectDefinitionException("No object named '" + name + "' is defined (resources: " + string.Join(", ", resourcePaths) + ").");
            }

            ObjectDefinition definition = reader.Definitions[name];
            if (!definition.Singleton)
            {
                return Create(definition, false);
            }

            if (!singletons.TryGetValue(name, out object instance))
            {
                instance = Create(definition, true);
            }

            return instance;
        }

        /// <summary>Creates, wires and initialises one object. <paramref name="ownedBySingleton"/>: it is a
        /// singleton or an inner object of one, so Dispose must dispose it.</summary>
        private object Create(ObjectDefinition definition, bool ownedBySingleton)
        {
            string label = definition.Name ?? "(inner " + definition.TypeName + ")";
            if (!inCreation.Add(definition))
            {
                // A singleton is found in singletons once constructed, so this is a cycle through constructor
                // arguments, or a prototype that refers to itself.
                throw new InvalidOperationException("Object '" + label + "' is asked for while it is being created ("
                                                    + string.Join(" -> ", creationPath) + " -> " + label + "). Break the cycle with a property between singletons.");
            }

            creationPath.Add(label);
            try
            {
                Type type = definition.ResolvedType ?? (definition.ResolvedType = TypeResolver.Resolve(definition.TypeName));
                object instance = Construct(definition, type, ownedBySingleton);
                if (definition.Singleton && definition.Name != null)
                {
                    singletons[definition.Name] = instance; // visible to references from here on
                }

                try
                {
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
                }
                catch when (definition.Singleton && definition.Name != null)
                {
                    singletons.Remove(definition.Name);
                    throw;
                }

                if (ownedBySingleton && instance is IDisposable)
                {
                    disposables.Add(instance);
                }

                return instance;
            }
            catch (Exception ex)
            {
                Exception cause = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                throw new ObjectCreationException("Error creating " + definition.Describe() + ": " + cause.Message, cause);
            }
            finally
            {
                creationPath.RemoveAt(creationPath.Count - 1);
                inCreation.Remove(definition);
            }
        }

        private object Construct(ObjectDefinition definition, Type type, bool ownedBySingleton)
        {
            List<ConstructorArgumentSpec> specs = definition.ConstructorArguments;
            var values = new object[specs.Count];
            for (int i = 0; i < specs.Count; i++)
            {
                values[i] = Resolve(specs[i].Value, ownedBySingleton);
            }

            ConstructorInfo best = null;
            object[] bestArguments = null;
            int bestCost = int.MaxValue;
            bool tied = false;
            var rejections = new List<string>();
            foreach (ConstructorInfo constructor in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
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
                }
                else if (cost < bestCost)
                {
                    best = constructor;
                    bestArguments = arguments;
                    bestCost = cost;
                    tied = false;
                }
                else if (cost == bestCost)
                {
                    tied = true;
                }
            }

            if (best == null)
            {
                if (specs.Count == 0 && type.IsValueType)
                {
                    return Activator.CreateInstance(type);
                }

                throw new InvalidOperationException("No constructor of " + type + " takes the " + specs.Count + " constructor-arg(s) given"
                                                    + (rejections.Count == 0 ? " (none has " + specs.Count + " parameters)." : ": " + string.Join("; ", rejections)));
            }

            if (tied)
            {
                throw new InvalidOperationException("The constructor-args fit several constructors of " + type + " equally well. Give index/name/type to choose one.");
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
                string name = specs[i].Name;
                slotOf[i] = specs[i].Index ?? (name != null ? Array.FindIndex(parameters, p => p.Name == name) : -2);
                if (slotOf[i] == -1 || slotOf[i] >= parameters.Length)
                {
                    return specs[i].Index.HasValue ? "constructor-arg index " + specs[i].Index + " is out of range" : "no parameter is named '" + name + "'";
                }

                if (slotOf[i] >= 0)
                {
                    if (taken[slotOf[i]])
                    {
                        return "parameter " + slotOf[i] + " is given twice";
                    }

                    taken[slotOf[i]] = true;
                }
            }

            int next = 0;
            for (int i = 0; i < specs.Count; i++)
            {
                if (slotOf[i] == -2)
                {
                    while (taken[next])
                    {
                        next++;
                    }

                    slotOf[i] = next;
                    taken[next] = true;
                }
            }

            for (int i = 0; i < specs.Count; i++)
            {
                ParameterInfo parameter = parameters[slotOf[i]];
                if (specs[i].TypeName != null && parameter.ParameterType != TypeResolver.Resolve(specs[i].TypeName))
                {
                    return "parameter '" + parameter.Name + "' is a " + parameter.ParameterType + ", not a " + specs[i].TypeName;
                }

                if (!ValueConverter.TryConvert(values[i], parameter.ParameterType, out arguments[slotOf[i]], out int oneCost, out string error))
                {
                    return "parameter '" + parameter.Name + "': " + error;
                }

                cost += oneCost;
            }

            return null;
        }

        private static string Signature(MethodBase method)
        {
            return method.DeclaringType.Name + "(" + string.Join(", ", method.GetParameters().Select(p => p.ParameterType.Name + " " + p.Name)) + ")";
        }

        /// <summary>Sets a property (any visibility, declared here or in a base class; the name's case need not
        /// match), or, when there is no settable property of that name, a field of that name.</summary>
        private void SetMember(object instance, Type type, PropertySpec property, bool ownedBySingleton)
        {
            string name = property.Name;
            MethodInfo setter = null;
            FieldInfo field = null;
            for (Type t = type; t != null && setter == null && field == null; t = t.BaseType)
            {
                setter = t.GetProperties(InstanceMembers)
                          .Where(p => p.GetIndexParameters().Length == 0 && string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                          .OrderBy(p => p.Name == name ? 0 : 1)
                          .Select(p => p.GetSetMethod(true))
                          .FirstOrDefault(m => m != null);
            }

            for (Type t = type; t != null && setter == null && field == null; t = t.BaseType)
            {
                field = t.GetFields(InstanceMembers)
                         .Where(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase))
                         .OrderBy(f => f.Name == name ? 0 : 1)
                         .FirstOrDefault();
            }

            if (setter == null && field == null)
            {
                throw new InvalidOperationException("Type " + type + " has no settable property or field '" + name + "' (<property> at " + property.Location + ").");
            }

            Type memberType = setter != null ? setter.GetParameters()[0].ParameterType : field.FieldType;
            object value = Resolve(property.Value, ownedBySingleton);
            if (!ValueConverter.TryConvert(value, memberType, out object converted, out _, out string error))
            {
                throw new InvalidOperationException("Cannot set '" + name + "' of type " + memberType + " (<property> at " + property.Location + "): " + error);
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

        /// <summary>Turns a value written in the file into an object, a LiteralValue (text to convert later)
        /// or a managed list/dictionary (to be made into the target's collection type later).</summary>
        private object Resolve(ValueSpec spec, bool ownedBySingleton)
        {
            switch (spec)
            {
                case LiteralSpec literal:
                    return new LiteralValue { Text = literal.Text };
                case RefSpec reference:
                    return GetObjectLocked(reference.ObjectName);
                case InnerObjectSpec inner:
                    return Create(inner.Definition, ownedBySingleton);
                case ListSpec list:
                    return new ManagedList
                    {
                        Elements = list.Elements.Select(e => Resolve(e, ownedBySingleton)).ToList(),
                        ElementType = list.ElementTypeName == null ? null : TypeResolver.Resolve(list.ElementTypeName),
                    };
                case DictionarySpec dictionary:
                    return new ManagedDictionary
                    {
                        Entries = dictionary.Entries.Select(e => new KeyValuePair<object, object>(Resolve(e.Key, ownedBySingleton), Resolve(e.Value, ownedBySingleton))).ToList(),
                        KeyType = dictionary.KeyTypeName == null ? null : TypeResolver.Resolve(dictionary.KeyTypeName),
                        ValueType = dictionary.ValueTypeName == null ? null : TypeResolver.Resolve(dictionary.ValueTypeName),
                    };
                default:
                    return null; // NullSpec
            }
        }

        /// <summary>Disposes every IDisposable singleton and inner object of a singleton that was created, last
        /// created first. Errors are reported on the trace and do not stop the others. Afterwards GetObject
        /// throws ObjectDisposedException.</summary>
        public void Dispose()
        {
            List<object> toDispose;
            lock (sync)
            {
                if (disposed)
                {
                    return;
                }

                disposed = true;
                toDispose = new List<object>(disposables);
                toDispose.Reverse();
                disposables.Clear();
                singletons.Clear();
            }

            foreach (IDisposable item in toDispose)
            {
                try
                {
                    item.Dispose();
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.TraceWarning("Disposing " + item.GetType() + " failed: " + ex);
                }
            }
        }
    }
}
