// Stand-in for the Wilson ORMapper, written for this project (the ORMapper is not served by any registry):
// reading and writing mapped members (through IObjectHelper when the object implements it, else by reflection on
// fields and properties of any visibility), converting database values to member types, and key handling.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Wilson.ORMapper
{
    internal static class Members
    {
        private const BindingFlags Declared =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, Declared);
                if (field != null)
                {
                    return field;
                }
            }
            return null;
        }

        public static PropertyInfo FindProperty(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo property = t.GetProperty(name, Declared);
                if (property != null && property.GetIndexParameters().Length == 0)
                {
                    return property;
                }
            }
            return null;
        }

        public static Type FindMemberType(Type type, string name)
        {
            FieldInfo field = FindField(type, name);
            if (field != null)
            {
                return field.FieldType;
            }
            PropertyInfo property = FindProperty(type, name);
            return property == null ? null : property.PropertyType;
        }

        public static object Get(object obj, string member)
        {
            var helper = obj as IObjectHelper;
            if (helper != null)
            {
                return helper[member];
            }
            FieldInfo field = FindField(obj.GetType(), member);
            if (field != null)
            {
                return field.GetValue(obj);
            }
            PropertyInfo property = FindProperty(obj.GetType(), member);
            if (property != null && property.CanRead)
            {
                return property.GetValue(obj, null);
            }
            throw new MissingMemberException(obj.GetType().FullName, member);
        }

        public static void Set(object obj, string member, object value)
        {
            var helper = obj as IObjectHelper;
            if (helper != null)
            {
                helper[member] = value;
                return;
            }
            FieldInfo field = FindField(obj.GetType(), member);
            if (field != null)
            {
                field.SetValue(obj, value);
                return;
            }
            PropertyInfo property = FindProperty(obj.GetType(), member);
            if (property != null && property.CanWrite)
            {
                property.SetValue(obj, value, null);
                return;
            }
            throw new MissingMemberException(obj.GetType().FullName, member);
        }

        /// <summary>A value read from the database, converted to the member's type when that is known.</summary>
        public static object FromDatabase(object value, Type memberType)
        {
            if (value == null || value is DBNull)
            {
                return memberType != null && memberType.IsValueType && Nullable.GetUnderlyingType(memberType) == null
                    ? Activator.CreateInstance(memberType)
                    : null;
            }
            if (memberType == null || memberType.IsInstanceOfType(value))
            {
                return value;
            }
            Type target = Nullable.GetUnderlyingType(memberType) ?? memberType;
            if (target.IsEnum)
            {
                return value is string ? Enum.Parse(target, (string)value, true) : Enum.ToObject(target, value);
            }
            if (target == typeof(Guid))
            {
                return value is string ? new Guid((string)value) : new Guid((byte[])value);
            }
            if (target.IsInstanceOfType(value))
            {
                return value;
            }
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        /// <summary>A key in the form used to compare keys: integral keys as long, others as they are.</summary>
        public static object NormalizeKey(object key)
        {
            if (key == null || key is DBNull)
            {
                return null;
            }
            if (key is int || key is long || key is short || key is byte || key is uint || key is ushort
                || key is sbyte || key is ulong || key is decimal)
            {
                return Convert.ToInt64(key, CultureInfo.InvariantCulture);
            }
            return key;
        }

        /// <summary>True when the key is the unsaved value: null, 0, Guid.Empty or "".</summary>
        public static bool IsUnsaved(object key)
        {
            key = NormalizeKey(key);
            return key == null
                || (key is long && (long)key == 0)
                || (key is Guid && (Guid)key == Guid.Empty)
                || (key is string && ((string)key).Length == 0);
        }

        public static bool ValuesEqual(object a, object b)
        {
            if (a is DBNull) a = null;
            if (b is DBNull) b = null;
            if (a == null || b == null)
            {
                return a == null && b == null;
            }
            var ba = a as byte[];
            var bb = b as byte[];
            if (ba != null || bb != null)
            {
                return ba != null && bb != null && ba.SequenceEqual(bb);
            }
            return a.Equals(b);
        }

        /// <summary>An empty collection to assign to a relation member of the given declared type.</summary>
        public static IList NewRelationList(Type memberType, object current, Type elementFallback)
        {
            if (memberType != null)
            {
                if (memberType.IsArray)
                {
                    return new ArrayListBuilder(memberType.GetElementType());
                }
                if (!memberType.IsInterface && !memberType.IsAbstract && typeof(IList).IsAssignableFrom(memberType)
                    && memberType.GetConstructor(Type.EmptyTypes) != null)
                {
                    return (IList)Activator.CreateInstance(memberType);
                }
                Type element = ElementType(memberType);
                if (element != null)
                {
                    return (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                }
            }
            var existing = current as IList;
            if (existing != null && !existing.IsReadOnly && !existing.IsFixedSize)
            {
                Type concrete = existing.GetType();
                if (concrete.GetConstructor(Type.EmptyTypes) != null)
                {
                    return (IList)Activator.CreateInstance(concrete);
                }
            }
            return (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementFallback));
        }

        /// <summary>The value to assign once a list from NewRelationList is filled.</summary>
        public static object RelationValue(IList list)
        {
            var builder = list as ArrayListBuilder;
            return builder == null ? list : builder.ToArray();
        }

        private static Type ElementType(Type collectionType)
        {
            if (collectionType.IsGenericType)
            {
                Type definition = collectionType.GetGenericTypeDefinition();
                if (definition == typeof(IList<>) || definition == typeof(ICollection<>)
                    || definition == typeof(IEnumerable<>) || definition == typeof(List<>)
                    || definition == typeof(IReadOnlyList<>) || definition == typeof(IReadOnlyCollection<>))
                {
                    return collectionType.GetGenericArguments()[0];
                }
            }
            if (collectionType == typeof(IList) || collectionType == typeof(ICollection) || collectionType == typeof(IEnumerable))
            {
                return typeof(object);
            }
            return null;
        }

        /// <summary>Collects the elements of an array-typed relation member.</summary>
        private sealed class ArrayListBuilder : ArrayList
        {
            private readonly Type m_element;

            public ArrayListBuilder(Type element) { m_element = element; }

            public new Array ToArray() { return ToArray(m_element); }
        }
    }
}
