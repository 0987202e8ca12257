// Stand-in for Spring.NET written for this project (Spring.NET is not served here): converts the values
// written in object definition files (text, lists, dictionaries, other objects) to the type of the
// constructor parameter, property or field they are given to.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Spring.Objects.Factory.Support
{
    /// <summary>Text from the definition file, not yet converted.</summary>
    internal sealed class LiteralValue
    {
        public string Text;
    }

    /// <summary>A &lt;list&gt; whose elements are resolved but not yet converted.</summary>
    internal sealed class ManagedList
    {
        public List<object> Elements;
        public Type ElementType;
    }

    /// <summary>A &lt;dictionary&gt; whose entries are resolved but not yet converted.</summary>
    internal sealed class ManagedDictionary
    {
        public List<KeyValuePair<object, object>> Entries;
        public Type KeyType;
        public Type ValueType;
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

        private static object Convert(object value, Type target, out int cost)
        {
            cost = 0;
            switch (value)
            {
                case null:
                    if (target.IsValueType && Nullable.GetUnderlyingType(target) == null)
                    {
                        throw new ConversionException("Cannot give null to a value of type " + target + ".");
                    }

                    return null;
                case LiteralValue literal:
                    cost = target == typeof(string) ? 0 : target == typeof(object) ? 1 : 2;
                    return FromString(literal.Text, target);
                case ManagedList list:
                    cost = 2;
                    return ToList(list, target);
                case ManagedDictionary dictionary:
                    cost = 2;
                    return ToDictionary(dictionary, target);
            }

            if (!target.IsInstanceOfType(value))
            {
                throw new ConversionException("Cannot give an object of type " + value.GetType() + " to a value of type " + target + ".");
            }

            cost = value.GetType() == target ? 0 : 1;
            return value;
        }

        /// <summary>Text to a value: strings as they are, Type by name, everything else (enums, numbers,
        /// bool, TimeSpan "00:02:00", Uri, ...) by the type's TypeConverter, culture-invariant.</summary>
        private static object FromString(string text, Type target)
        {
            if (target == typeof(string) || target == typeof(object))
            {
                return text;
            }

            try
            {
                if (target == typeof(Type))
                {
                    return TypeResolver.Resolve(text);
                }

                TypeConverter converter = TypeDescriptor.GetConverter(target);
                if (converter.CanConvertFrom(typeof(string)))
                {
                    return converter.ConvertFromInvariantString(text.Trim());
                }
            }
            catch (Exception ex) when (!(ex is OutOfMemoryException))
            {
                throw new ConversionException("Cannot convert '" + text + "' to " + target + ": " + ex.Message, ex);
            }

            throw new ConversionException("Cannot convert '" + text + "' to " + target + ": no conversion from text is known for that type.");
        }

        /// <summary>The type arguments of <paramref name="type"/> as the generic interface
        /// <paramref name="generic"/> (e.g. IEnumerable&lt;&gt;), which it may be itself; null when it is not one.</summary>
        private static Type[] GenericArguments(Type type, Type generic)
        {
            Type match = type.IsGenericType && type.GetGenericTypeDefinition() == generic
                ? type
                : type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == generic);
            return match?.GetGenericArguments();
        }

        /// <summary>A list to an array, or to a List&lt;T&gt; when that fits the target (IList&lt;T&gt;,
        /// ICollection&lt;T&gt;, IEnumerable&lt;T&gt;, IList, object, ...).</summary>
        private static object ToList(ManagedList list, Type target)
        {
            Type elementType = target.IsArray ? target.GetElementType()
                               : GenericArguments(target, typeof(IEnumerable<>))?[0] ?? list.ElementType ?? typeof(object);
            IList result = target.IsArray
                ? Array.CreateInstance(elementType, list.Elements.Count)
                : (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
            if (!target.IsInstanceOfType(result))
            {
                throw new ConversionException("Cannot make a " + target + " from a <list>.");
            }

            Type addType = Narrow(elementType, list.ElementType);
            for (int i = 0; i < list.Elements.Count; i++)
            {
                object element = Element(list.Elements[i], addType, "element " + i);
                if (target.IsArray)
                {
                    result[i] = element;
                }
                else
                {
                    result.Add(element);
                }
            }

            return result;
        }

        /// <summary>A dictionary to a Dictionary&lt;K, V&gt; when that fits the target (IDictionary&lt;K, V&gt;,
        /// IDictionary, object, ...).</summary>
        private static object ToDictionary(ManagedDictionary dictionary, Type target)
        {
            Type[] arguments = GenericArguments(target, typeof(IDictionary<,>))
                               ?? GenericArguments(target, typeof(IReadOnlyDictionary<,>))
                               ?? new[] { dictionary.KeyType ?? typeof(object), dictionary.ValueType ?? typeof(object) };
            var result = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(arguments));
            if (!target.IsInstanceOfType(result))
            {
                throw new ConversionException("Cannot make a " + target + " from a <dictionary>.");
            }

            Type keyType = Narrow(arguments[0], dictionary.KeyType);
            Type valueType = Narrow(arguments[1], dictionary.ValueType);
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
    }
}
