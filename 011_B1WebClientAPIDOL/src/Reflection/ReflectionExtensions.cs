using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using B1WebClientAPI.DOL.Attributes;

namespace B1WebClientAPI.DOL.Reflection
{
    /// <summary>
    /// Reads the mapping attributes of DOL classes and their properties for the parsers and
    /// serializers.
    /// </summary>
    public static class ReflectionExtensions
    {
        /// <summary>
        /// The ElementName of the member's first mapping attribute that sets one, else the member's
        /// own name.
        /// </summary>
        public static string GetElementName(this MemberInfo member)
        {
            string name = new[]
            {
                member.GetCustomAttribute<B1ObjectColumnAttribute>(true)?.ElementName,
                member.GetCustomAttribute<B1ObjectCollectionAttribute>(true)?.ElementName,
                member.GetCustomAttribute<B1ObjectKeyAttribute>(true)?.ElementName,
                member.GetCustomAttribute<UdtObjectColumnAttribute>(true)?.ElementName,
                member.GetCustomAttribute<UdtObjectCollectionAttribute>(true)?.ElementName,
                member.GetCustomAttribute<UdtKeyAttribute>(true)?.ElementName,
                member.GetCustomAttribute<B1ObjectAttribute>(true)?.ElementName,
                member.GetCustomAttribute<UdtObjectAttribute>(true)?.ElementName,
                member.GetCustomAttribute<UdoObjectAttribute>(true)?.ElementName,
                member.GetCustomAttribute<MessageServiceObjectAttribute>(true)?.ElementName
            }.FirstOrDefault(n => !String.IsNullOrEmpty(n));
            return name ?? member.Name;
        }

        public static B1ObjectType GetObjectType(this Type type)
        {
            return type.GetCustomAttribute<B1ObjectAttribute>(true).ObjectType;
        }

        /// <summary>
        /// Read-only columns count unless includeReadOnlyColumns is false, as when an object is
        /// written back.
        /// </summary>
        public static bool IsB1ObjectColumn(this PropertyInfo property, bool includeReadOnlyColumns = true)
        {
            var column = property.GetCustomAttribute<B1ObjectColumnAttribute>(true);
            return column != null && (includeReadOnlyColumns || !column.IsReadOnly);
        }

        public static bool IsB1ObjectCollection(this PropertyInfo property)
        {
            return property.IsDefined(typeof(B1ObjectCollectionAttribute), true);
        }

        public static bool IsUdtObjectColumn(this PropertyInfo property, bool includeReadOnlyColumns = true)
        {
            var column = property.GetCustomAttribute<UdtObjectColumnAttribute>(true);
            return column != null && (includeReadOnlyColumns || !column.IsReadOnly);
        }

        public static bool IsUdtObjectCollection(this PropertyInfo property)
        {
            return property.IsDefined(typeof(UdtObjectCollectionAttribute), true);
        }

        public static bool IsWriteableB1ObjectColumn(this PropertyInfo property)
        {
            return property.IsB1ObjectColumn(false);
        }

        public static bool IsWriteableUdtObjectColumn(this PropertyInfo property)
        {
            return property.IsUdtObjectColumn(false);
        }

        /// <summary>
        /// True for a column marked SkipOnNull whose value on obj is null.
        /// </summary>
        public static bool IsSkipNullColumnWithNullValue(this PropertyInfo property, object obj)
        {
            var column = property.GetCustomAttribute<B1ObjectColumnAttribute>(true);
            return column != null && column.SkipOnNull && property.GetValue(obj, null) == null;
        }

        /// <summary>
        /// False only for a key property whose value on obj is null, so an unset key is not sent.
        /// </summary>
        public static bool IsNotNullKeyAttribute(this PropertyInfo property, object obj)
        {
            bool isKey = property.IsDefined(typeof(B1ObjectKeyAttribute), true) || property.IsDefined(typeof(UdtKeyAttribute), true);
            return !isKey || property.GetValue(obj, null) != null;
        }

        /// <summary>
        /// True when one of the object's included user-defined fields has this column's element
        /// name; that field is then sent instead of the property.
        /// </summary>
        public static bool IsUserDefinedAttributeOverride(this PropertyInfo property, B1Object obj)
        {
            string name = property.GetElementName();
            return obj.IncludedUserDefinedAttributes.Any(a => a.Name == name);
        }

        /// <summary>
        /// The property's value as wire text: dates as "yyyyMMdd", numbers in the invariant
        /// culture (as FieldParserUtil reads them), anything else by ToString.
        /// </summary>
        public static string GetValueExt(this PropertyInfo property, object obj)
        {
            object value = property.GetValue(obj, null);
            if (value == null)
            {
                return null;
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            }
            IFormattable formattable = value as IFormattable;
            return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
        }

        /// <summary>
        /// The values of obj's properties carrying TKey, in key order, joined with "~"; null when
        /// there are none or all are null.
        /// </summary>
        internal static string GetKeyString<TKey>(this object obj, Func<TKey, int> keyOrder) where TKey : Attribute
        {
            var values = obj.GetType().GetProperties()
                .Select(p => new { Property = p, Key = p.GetCustomAttribute<TKey>(true) })
                .Where(k => k.Key != null)
                .OrderBy(k => keyOrder(k.Key))
                .Select(k => k.Property.GetValue(obj, null))
                .ToList();
            return values.All(v => v == null) ? null : String.Join("~", values);
        }
    }
}
