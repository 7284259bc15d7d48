/*
 * Converts between generic entity-attribute-value objects (EavObject, holding named attributes and
 * collections) and typed UdoObject subclasses by reflection, matching properties to element names.
 * Parse fills a new T from the attributes, using FieldParserUtil to turn each string into the
 * property's type, and recurses through ParseCollection for nested collections. ConvertToEavObject
 * goes the other way, building attributes from column properties and calling ToEavCollection and
 * ToEavObjectList, which call ToEavObject for each nested item. Unmatched names starting with "U_"
 * are also kept in the object's user-defined lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using B1WebClientAPI.DOL;
using System.Globalization;
using B1WebClientAPI.DOL.Reflection;
using B1WebClientAPI.DOL.Types;

namespace B1WebClientAPI.Utilities.Parsers
{
    public class B1UDOParser 
    {
        /// <summary>
        /// Each attribute sets the property with a matching element name, if there is one, and is
        /// then appended to res.Attributes whether it matched or not.
        /// </summary>
        public static T Parse<T>(EavObject eavObj) where T : UdoObject, new()
        {
            T res = new T();
            // Because Where is lazy, the IsB1ObjectColumn filter runs again on each FirstOrDefault
            // lookup inside the loop.
            IEnumerable<System.Reflection.PropertyInfo> myProperties = typeof(T).GetProperties().Where(p => p.IsB1ObjectColumn());
            IEnumerable<System.Reflection.PropertyInfo> myCollections; 

            foreach (var attribute in eavObj.Attributes)
            {
                System.Reflection.PropertyInfo myProperty = myProperties.FirstOrDefault(p => p.GetElementName() == attribute.Name);
                if (myProperty == null)
                {
                    if (attribute.Name.StartsWith("U_")) { res.UserDefinedAttributes.Add(attribute); }
                }
                else
                {
                    myProperty.SetValue(res, FieldParserUtil.ParseType(attribute.Value, myProperty.PropertyType), null);
                }
                res.Attributes.Add(attribute);
            }

            myCollections = typeof(T).GetProperties().Where(p => p.IsB1ObjectCollection());
            foreach (var collection in eavObj.Collections)
            {
                var myProperty = myCollections.FirstOrDefault(p => p.GetElementName() == collection.Name);
                if (myProperty == null)
                {
                    if (collection.Name.StartsWith("U_")) { res.UserDefinedCollections.Add(collection); }
                }
                else
                {
                    try
                    {
                        // The first generic argument is taken as the item type, so List<Line>
                        // gives Line. The instance exists only so that the dynamic call binds
                        // ParseCollection's T to that runtime type.
                        var subType = myProperty.PropertyType.GetGenericArguments().First();
                        dynamic subTypeInstance = Activator.CreateInstance(subType);
                        
                        myProperty.SetValue(res, ParseCollection(subTypeInstance, collection), null);
                    }
                    catch (ParserException ex)
                    {
                        // Parser and format errors from nested items pass through as they are, so
                        // only other failures get the generic message below.
                        throw ex;
                    }
                    catch (FormatException fex)
                    {
                        throw fex;
                    }
                    catch 
                    {
                        // This catches anything else, such as a non-generic property type or an
                        // item type that fails ParseCollection's constraints at dynamic binding.
                        throw new ParserException("Failure to parse collection; property type must implement ICollection<T> where T : B1Object");
                    }
                }
                res.Collections.Add(collection);
            }

            return res;
        }

        /// <summary>
        /// typeObject only fixes T. Items are parsed in order and numbered from zero, so three
        /// items get CollectionKey 0, 1 and 2.
        /// </summary>
        public static List<T> ParseCollection<T>(T typeObject, EavCollection collection) where T : B1WebClientAPI.DOL.UdoObject, new()
        {
            List<T> list = new List<T>();
            int index = 0;
            foreach (var item in collection.Items.Select(o => Parse<T>(o)))
            {
                item.CollectionKey = index++;
                list.Add(item);
            }
            return list;
        }

        public static EavObject ToEavObject<T> (T b1Obj, bool includeReadOnlyColumns) where T : UdoObject
        {
            return ConvertToEavObject(b1Obj, includeReadOnlyColumns);
        }

        /// <summary>
        /// Column properties are filtered by IsB1ObjectColumn with the read-only flag,
        /// IsNotNullKeyAttribute and IsSkipNullColumnWithNullValue. A null property value becomes a
        /// null attribute value, and any other value is read through GetValueExt.
        /// IncludedUserDefinedAttributes are appended after the typed ones.
        /// </summary>
        public static EavObject ConvertToEavObject(UdoObject b1Obj, bool includeReadOnlyColumns)
        {
            EavObject res = new EavObject();
            Type type = b1Obj.GetType();

            res.ElementName = type.GetElementName();
            res.Attributes = (
                from p in type.GetProperties().Where(p => p.IsB1ObjectColumn(includeReadOnlyColumns) 
                    && p.IsNotNullKeyAttribute(b1Obj)
                        && !p.IsSkipNullColumnWithNullValue(b1Obj))
                select
                    new EavAttribute
                    {
                        Name = p.GetElementName(), 
                        Value = p.GetValue(b1Obj, null) == null ? null 
                            : p.GetValueExt(b1Obj)
                    }).Concat(b1Obj.IncludedUserDefinedAttributes).ToList();
            // Every collection property yields one EavCollection, even when its list is null.
            res.Collections = (
                from p in type.GetProperties().Where(p => p.IsB1ObjectCollection()) 
                select ToEavCollection(p, b1Obj, includeReadOnlyColumns)).ToList();

            return res;
        }

        /// <summary>
        /// As in Parse, an item-type instance is created only to bind ToEavObjectList's T at
        /// runtime from the property's first generic argument.
        /// </summary>
        public static EavCollection ToEavCollection<T>(System.Reflection.PropertyInfo collectionProperty, T b1Obj, bool includeReadOnlyColumns)
        {
            Type subType = (collectionProperty.PropertyType.GetGenericArguments().First());
            dynamic subTypeInstance = Activator.CreateInstance(subType);
            return new EavCollection()
            {
                Name = collectionProperty.GetElementName(),
                Items = ToEavObjectList(subTypeInstance, collectionProperty.GetValue(b1Obj, null), includeReadOnlyColumns)
            };
        }

        /// <summary>
        /// A null collection gives null Items rather than an empty list. Each element goes back
        /// through ToEavObject with the same flag, which recurses into its own collections.
        /// </summary>
        public static IList<EavObject> ToEavObjectList<T>(T typeObject, Object value, Boolean inlcudeReadOnlyColumns) where T : UdoObject
        {
            ICollection<T> myList = (ICollection<T>)value;
            return myList == null ? null
                       : (from c in myList select ToEavObject(c, inlcudeReadOnlyColumns)).ToList();
        }
    }


    public class FieldParserUtil
    {
        /// <summary>
        /// Nullable&lt;T&gt; is unwrapped first, so int? parses like int. Strings are returned
        /// unchanged, even when null or blank. For any other type, a blank value gives null, and a
        /// type not listed below throws FormatException.
        /// </summary>
        public static object ParseType(string value, Type paramType)
        {
            Type type = DetermineBaseNonNullablePropertyType(paramType);
            if (type.Equals(typeof(string)))
            {
                return value;
            }

            if (String.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            if (type.Equals(typeof(int)))
            {
                // Unlike the float, double and decimal branches, int.Parse uses the current
                // culture.
                return int.Parse(value);
            }
            else if (type.Equals(typeof(float)))
            {
                return float.Parse(value, CultureInfo.InvariantCulture);
            }
            else if (type.Equals(typeof(double)))
            {
                return double.Parse(value, CultureInfo.InvariantCulture);
            }
            else if (type.Equals(typeof(decimal)))
            {
                return decimal.Parse(value, CultureInfo.InvariantCulture);
            }
            else if (type.Equals(typeof(B1TBoolean)))
            {
                return B1TBoolean.Parse(value);
            }
            else if (type.Equals(typeof(B1PSBoolean)))
            {
                return B1PSBoolean.Parse(value);
            }
            else if (type.Equals(typeof(B1Date)))
            {
                return B1Date.Parse(value);
            }
            else if (type.Equals(typeof(B1Time)))
            {
                return B1Time.Parse(value);
            }
            else if (type.Equals(typeof(DateTime)))
            {
                // A value containing a dash is read as "yyyy-MM-dd", and any other value as
                // "yyyyMMdd". Other layouts throw FormatException.
                return value.Contains("-") ? DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture)
                        : DateTime.ParseExact(value, "yyyyMMdd", CultureInfo.InvariantCulture);
            }

            throw new FormatException();
        }

        /// <summary>
        /// Returns the underlying type for Nullable&lt;T&gt;, and otherwise the given type.
        /// </summary>
        private static Type DetermineBaseNonNullablePropertyType(Type paramType)
        {
            if (paramType.IsGenericType && paramType.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                Type[] parameterTypes = paramType.GetGenericArguments();
                if (parameterTypes != null && parameterTypes.Length > 0)
                {
                    return parameterTypes[0];
                }
            }
            return paramType;
        }
    }
}
