// Stand-in for Spring.NET written for this project (Spring.NET is not served here): converts the values
// written in object definition files (text, lists, dictionaries, other objects) to the type of the
// constructor parameter, property or field they are given to.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Spring.Objects.Factory.Support
{
    /// <summary>Text from the definition file, not yet converted.</summary>
    internal sealed class LiteralValue
    {
        public LiteralValue(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public override string ToString()
        {
            return "'" + Text + "'";
        }
    }

    /// <summary>A &lt;list&gt; / &lt;set&gt; whose elements are resolved but not yet converted.</summary>
    internal sealed class ManagedList
    {
        public ManagedList(List<object> elements, Type elementType, bool isSet)
        {
            Elements = elements;
            ElementType = elementType;
            IsSet = isSet;
        }

        public List<object> Elements { get; }
        public Type ElementType { get; }
        public bool IsSet { get; }

        public override string ToString()
        {
            return (IsSet ? "<set>" : "<list>") + " of " + Elements.Count + " element(s)";
        }
    }

    /// <summary>A &lt;dictionary&gt; whose entries are resolved but not yet converted.</summary>
    internal sealed class ManagedDictionary
    {
        public ManagedDictionary(List<KeyValuePair<object, object>> entries, Type keyType, Type valueType)
        {
            Entries = entries;
            KeyType = keyType;
            ValueType = valueType;
        }

        public List<KeyValuePair<object, object>> Entries { get; }
        public Type KeyType { get; }
        public Type ValueType { get; }

        public override string ToString()
        {
            return "<dictionary> of " + Entries.Count + " entr" + (Entries.Count == 1 ? "y" : "ies");
        }
    }

    internal static class ValueConverter
    {
        private sealed class ConversionException : Exception
        {
            public ConversionException(string message, Exception inner = null) : base(message, inner) { }
        }

        /// <summary>
        /// Converts <paramref name="value"/> to <paramref name="target"/>. Cost: 0 when the value already has
        /// exactly that type, 1 when it is assignable, 2 when it had to be converted (used to choose between
        /// constructors). On failure returns false with a message saying why.
        /// </summary>
        public static bool TryConvert(object value, Type target, out object result, out int cost, out string error)
        {
            try
            {
                result = Convert(value, target, out cost);
                error = null;
                return true;
            }
            catch (ConversionException ex)
            {
                result = null;
                cost = int.MaxValue;
                error = ex.Message;
                return false;
            }
        }

        /// <summary>Converts or throws InvalidCastException with a clear message.</summary>
        public static object ConvertOrThrow(object value, Type target)
        {
            if (!TryConvert(value, target, out object result, out _, out string error))
            {
                throw new InvalidCastException(error);
            }

            return result;
        }

        private static object Convert(object value, Type target, out int cost)
        {
            cost = 0;
            if (target.IsByRef || target.IsPointer)
            {
                throw new ConversionException("Cannot pass a value to a by-reference or pointer parameter of type " + target + ".");
            }

            if (value == null)
            {
                if (target.IsValueType && Nullable.GetUnderlyingType(target) == null)
                {
                    throw new ConversionException("Cannot give null to a value of type " + target + ".");
                }

                return null;
            }

            switch (value)
            {
                case LiteralValue literal:
                    if (target == typeof(string))
                    {
                        return literal.Text;
                    }

                    if (target == typeof(object))
                    {
                        cost = 1;
                        return literal.Text;
                    }

                    cost = 2;
                    return FromString(literal.Text, target);

                case ManagedList list:
                    cost = 2;
                    return ToCollection(list, target);

                case ManagedDictionary dictionary:
                    cost = 2;
                    return ToDictionary(dictionary, target);
            }

            Type actual = value.GetType();
            if (actual == target)
            {
                return value;
            }

            if (target.IsAssignableFrom(actual))
            {
                cost = 1;
                return value;
            }

            Type underlying = Nullable.GetUnderlyingType(target);
            if (underlying != null)
            {
                return Convert(value, underlying, out cost);
            }

            cost = 2;
            if (target.IsEnum && (value is IConvertible) && actual.IsPrimitive)
            {
                return Enum.ToObject(target, value);
            }

            if (value is string text)
            {
                return FromString(text, target);
            }

            if (value is IConvertible && (target.IsPrimitive || target == typeof(decimal)))
            {
                try
                {
                    return System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
                }
                catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
                {
                    throw new ConversionException("Cannot convert " + Describe(value) + " to " + target + ": " + ex.Message, ex);
                }
            }

            throw new ConversionException("Cannot convert " + Describe(value) + " to " + target + ".");
        }

        private static string Describe(object value)
        {
            if (value is LiteralValue || value is ManagedList || value is ManagedDictionary)
            {
                return value.ToString();
            }

            return "an object of type " + value.GetType();
        }

        /// <summary>Text to a value: enums by name (or number, "A, B" for flags), primitives, bool, TimeSpan
        /// ("00:01:30" or "90s", "5m", "2h", "1d", "250ms"), Type, Uri, Guid, DateTime, arrays from comma lists,
        /// and whatever has a TypeConverter from string.</summary>
        private static object FromString(string text, Type target)
        {
            try
            {
                Type underlying = Nullable.GetUnderlyingType(target);
                if (underlying != null)
                {
                    return text.Trim().Length == 0 ? null : FromString(text, underlying);
                }

                if (target == typeof(string) || target == typeof(object))
                {
                    return text;
                }

                string trimmed = text.Trim();
                if (target.IsEnum)
                {
                    return Enum.Parse(target, trimmed, true);
                }

                if (target == typeof(bool))
                {
                    if (trimmed == "1")
                    {
                        return true;
                    }

                    if (trimmed == "0")
                    {
                        return false;
                    }

                    return bool.Parse(trimmed);
                }

                if (target == typeof(TimeSpan))
                {
                    return ParseTimeSpan(trimmed);
                }

                if (target == typeof(Type))
                {
                    return TypeResolver.Resolve(trimmed);
                }

                if (target == typeof(Uri))
                {
                    return new Uri(trimmed, UriKind.RelativeOrAbsolute);
                }

                if (target == typeof(Guid))
                {
                    return new Guid(trimmed);
                }

                if (target == typeof(DateTime))
                {
                    return DateTime.Parse(trimmed, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                }

                if (target == typeof(char))
                {
                    if (text.Length != 1)
                    {
                        throw new FormatException("a char needs exactly one character");
                    }

                    return text[0];
                }

                if (target.IsPrimitive || target == typeof(decimal))
                {
                    return System.Convert.ChangeType(trimmed, target, CultureInfo.InvariantCulture);
                }

                if (target.IsArray && target.GetArrayRank() == 1)
                {
                    Type elementType = target.GetElementType();
                    string[] parts = trimmed.Length == 0 ? new string[0] : text.Split(',');
                    Array array = Array.CreateInstance(elementType, parts.Length);
                    for (int i = 0; i < parts.Length; i++)
                    {
                        array.SetValue(FromString(elementType == typeof(string) ? parts[i].Trim() : parts[i], elementType), i);
                    }

                    return array;
                }

                TypeConverter converter = TypeDescriptor.GetConverter(target);
                if (converter != null && converter.CanConvertFrom(typeof(string)))
                {
                    return converter.ConvertFromInvariantString(text);
                }
            }
            catch (ConversionException)
            {
                throw;
            }
            catch (Exception ex) when (!(ex is OutOfMemoryException))
            {
                throw new ConversionException("Cannot convert '" + text + "' to " + target + ": " + ex.Message, ex);
            }

            throw new ConversionException("Cannot convert '" + text + "' to " + target + ": no conversion from text is known for that type.");
        }

        private static TimeSpan ParseTimeSpan(string text)
        {
            string[] suffixes = { "ms", "d", "h", "m", "s" };
            foreach (string suffix in suffixes)
            {
                if (text.EndsWith(suffix, StringComparison.OrdinalIgnoreCase)
                    && double.TryParse(text.Substring(0, text.Length - suffix.Length), NumberStyles.Float, CultureInfo.InvariantCulture, out double amount))
                {
                    switch (suffix)
                    {
                        case "ms": return TimeSpan.FromMilliseconds(amount);
                        case "d": return TimeSpan.FromDays(amount);
                        case "h": return TimeSpan.FromHours(amount);
                        case "m": return TimeSpan.FromMinutes(amount);
                        default: return TimeSpan.FromSeconds(amount);
                    }
                }
            }

            return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>Finds the closed generic interface <paramref name="generic"/> (e.g. ICollection&lt;&gt;) on
        /// <paramref name="type"/> (which may be that interface itself).</summary>
        private static Type FindGenericInterface(Type type, Type generic)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == generic)
            {
                return type;
            }

            return type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == generic);
        }

        private static object ToCollection(ManagedList list, Type target)
        {
            // Arrays.
            if (target.IsArray && target.GetArrayRank() == 1)
            {
                Type elementType = target.GetElementType();
                Array array = Array.CreateInstance(elementType, list.Elements.Count);
                for (int i = 0; i < list.Elements.Count; i++)
                {
                    array.SetValue(Element(list.Elements[i], elementType, "element " + i), i);
                }

                return array;
            }

            // Generic collections: interfaces get List<T> / HashSet<T>, concrete classes are created.
            Type generic = FindGenericInterface(target, typeof(ICollection<>))
                           ?? FindGenericInterface(target, typeof(IEnumerable<>))
                           ?? FindGenericInterface(target, typeof(IReadOnlyCollection<>));
            if (generic != null && !typeof(IDictionary).IsAssignableFrom(target) && target != typeof(string))
            {
                Type elementType = generic.GetGenericArguments()[0];
                object collection;
                if (target.IsInterface || target.IsAbstract)
                {
                    Type setType = typeof(HashSet<>).MakeGenericType(elementType);
                    Type listType = typeof(List<>).MakeGenericType(elementType);
                    Type chosen = (list.IsSet || target.IsGenericType && target.GetGenericTypeDefinition() == typeof(ISet<>)) && target.IsAssignableFrom(setType)
                        ? setType
                        : listType;
                    if (!target.IsAssignableFrom(chosen))
                    {
                        throw new ConversionException("Cannot make a " + target + " from " + list + ": no collection class is known for that type.");
                    }

                    collection = Activator.CreateInstance(chosen);
                }
                else
                {
                    collection = Create(target);
                }

                Type collectionInterface = FindGenericInterface(collection.GetType(), typeof(ICollection<>));
                if (collectionInterface == null)
                {
                    throw new ConversionException("Cannot fill a " + target + " from " + list + ": it has no Add.");
                }

                MethodInfo add = collectionInterface.GetMethod("Add");
                Type addType = Narrow(collectionInterface.GetGenericArguments()[0], list.ElementType);
                for (int i = 0; i < list.Elements.Count; i++)
                {
                    add.Invoke(collection, new[] { Element(list.Elements[i], addType, "element " + i) });
                }

                return collection;
            }

            // Untyped: object, IList, ICollection, IEnumerable get an ArrayList; other IList classes are created.
            if (target == typeof(object) || target.IsAssignableFrom(typeof(ArrayList)) || typeof(IList).IsAssignableFrom(target))
            {
                IList result = target == typeof(object) || target.IsInterface || target.IsAbstract
                    ? new ArrayList()
                    : (IList)Create(target);
                Type elementType = list.ElementType ?? typeof(object);
                for (int i = 0; i < list.Elements.Count; i++)
                {
                    result.Add(Element(list.Elements[i], elementType, "element " + i));
                }

                return result;
            }

            throw new ConversionException("Cannot make a " + target + " from " + list + ".");
        }

        private static object ToDictionary(ManagedDictionary dictionary, Type target)
        {
            Type generic = FindGenericInterface(target, typeof(IDictionary<,>))
                           ?? FindGenericInterface(target, typeof(IReadOnlyDictionary<,>));
            if (generic != null)
            {
                Type[] arguments = generic.GetGenericArguments();
                Type dictionaryType = typeof(Dictionary<,>).MakeGenericType(arguments);
                object result;
                if (target.IsInterface || target.IsAbstract)
                {
                    if (!target.IsAssignableFrom(dictionaryType))
                    {
                        throw new ConversionException("Cannot make a " + target + " from " + dictionary + ": no dictionary class is known for that type.");
                    }

                    result = Activator.CreateInstance(dictionaryType);
                }
                else
                {
                    result = Create(target);
                }

                Type dictionaryInterface = FindGenericInterface(result.GetType(), typeof(IDictionary<,>))
                                           ?? throw new ConversionException("Cannot fill a " + target + " from " + dictionary + ": it has no Add.");
                Type[] addArguments = dictionaryInterface.GetGenericArguments();
                MethodInfo add = dictionaryInterface.GetMethod("Add", addArguments);
                Type keyType = Narrow(addArguments[0], dictionary.KeyType);
                Type valueType = Narrow(addArguments[1], dictionary.ValueType);
                foreach (KeyValuePair<object, object> entry in dictionary.Entries)
                {
                    object key = Element(entry.Key, keyType, "a key");
                    if (key == null)
                    {
                        throw new ConversionException("A dictionary key is null.");
                    }

                    object value = Element(entry.Value, valueType, "the value of key '" + key + "'");
                    try
                    {
                        add.Invoke(result, new[] { key, value });
                    }
                    catch (TargetInvocationException ex) when (ex.InnerException is ArgumentException)
                    {
                        throw new ConversionException("The dictionary has key '" + key + "' twice.", ex.InnerException);
                    }
                }

                return result;
            }

            if (target == typeof(object) || target.IsAssignableFrom(typeof(Hashtable)) || typeof(IDictionary).IsAssignableFrom(target))
            {
                IDictionary result = target == typeof(object) || target.IsInterface || target.IsAbstract
                    ? new Hashtable()
                    : (IDictionary)Create(target);
                Type keyType = dictionary.KeyType ?? typeof(object);
                Type valueType = dictionary.ValueType ?? typeof(object);
                foreach (KeyValuePair<object, object> entry in dictionary.Entries)
                {
                    object key = Element(entry.Key, keyType, "a key");
                    if (key == null)
                    {
                        throw new ConversionException("A dictionary key is null.");
                    }

                    if (result.Contains(key))
                    {
                        throw new ConversionException("The dictionary has key '" + key + "' twice.");
                    }

                    result.Add(key, Element(entry.Value, valueType, "the value of key '" + key + "'"));
                }

                return result;
            }

            throw new ConversionException("Cannot make a " + target + " from " + dictionary + ".");
        }

        /// <summary>The element-type / key-type / value-type written in the file, when it fits the collection's
        /// own element type (e.g. element-type="int" for a List&lt;object&gt;); else the collection's type.</summary>
        private static Type Narrow(Type collectionType, Type writtenType)
        {
            return writtenType != null && collectionType.IsAssignableFrom(writtenType) ? writtenType : collectionType;
        }

        private static object Element(object value, Type elementType, string what)
        {
            try
            {
                return Convert(value, elementType, out _);
            }
            catch (ConversionException ex)
            {
                throw new ConversionException("In " + what + ": " + ex.Message, ex);
            }
        }

        private static object Create(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (Exception ex) when (ex is MissingMethodException || ex is TargetInvocationException || ex is MemberAccessException)
            {
                throw new ConversionException("Cannot create a " + type + " to fill: " + (ex.InnerException ?? ex).Message, ex);
            }
        }
    }
}
