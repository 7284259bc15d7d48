/*
 * Converts between EavObject trees and typed MessageServiceObject subclasses by reflection, in
 * both directions, matching properties to attributes and collections by element name. Parse builds
 * a new T, converts each attribute string with ParseType, and recurses through ParseCollection for
 * nested lists. ToEavObject does the reverse: column properties become name/value attributes, and
 * collection properties become EavCollections through ToEavCollection and ToEavObjectList, which
 * call ToEavObject again for each item. In both directions an instance of the collection's element
 * type is created so that dynamic dispatch binds the generic helper's T to that element type.
 */
using B1WebClientAPI.DOL;
using B1WebClientAPI.DOL.Reflection;
using B1WebClientAPI.DOL.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using B1WebClientAPI.Models.Common;

namespace B1WebClientAPI.Utilities.Parsers
{
    public class B1MessageParser 
    {
        /// <summary>
        /// Every attribute and collection is added to Attributes or Collections, matched or not.
        /// Unmatched entries are also copied to the user-defined lists only when their name starts
        /// with "U_"; any other unmatched entries stay only in the general lists.
        /// </summary>
        public static T Parse<T>(EavObject eavObj) where T : MessageServiceObject,new()
        {
            T b1Obj = new T();

            IEnumerable<PropertyInfo> columnProperties = typeof(T).GetProperties()
                        .Where(p => p.IsB1ObjectColumn());


            foreach (var eavAttr in eavObj.Attributes)
            {
                // The match is a case-sensitive string comparison, and if several properties share
                // an element name, only the first one is set.
                var prop = columnProperties.FirstOrDefault(p => p.GetElementName() == eavAttr.Name);

                // ParseType throws FormatException for a property type it does not handle, which
                // aborts the whole parse.
                if (prop == null)
                {
                    if(eavAttr.Name.StartsWith("U_"))
                        b1Obj.UserDefinedAttributes.Add(eavAttr);
                }
                else
                 prop.SetValue(b1Obj, ParseType(eavAttr.Value, prop.PropertyType), null);

                b1Obj.Attributes.Add(eavAttr);
            }

            IEnumerable<PropertyInfo> collectionProperties = typeof(T).GetProperties()
                        .Where(p => p.IsB1ObjectCollection());

            foreach (var eavCollection in eavObj.Collections)
            {
                var prop = collectionProperties.FirstOrDefault(p => p.GetElementName() == eavCollection.Name);

                if (prop == null)
                {
                    if (eavCollection.Name.StartsWith("U_"))
                        b1Obj.UserDefinedCollections.Add(eavCollection);

                }
                else
                {
                    try
                    {
                        // The property must be generic, or First throws and the bare catch below
                        // turns that into a ParserException. genObj only serves to make the
                        // dynamic call resolve ParseCollection with T set to the element type.
                        var genType = prop.PropertyType.GetGenericArguments().First();
                        dynamic genObj = Activator.CreateInstance(genType);

                        prop.SetValue(b1Obj, ParseCollection(genObj, eavCollection), null);
                    }
                    catch (ParserException e)
                    {
                        // ParserException and FormatException from nested parsing are rethrown
                        // rather than wrapped; only other failures become the generic collection
                        // message.
                        throw e;
                    }
                    catch (FormatException fe)
                    {
                        throw fe;
                    }
                    catch
                    { throw new ParserException("Failure to parse collection; property type must implement ICollection<T> where T : B1Object"); }
                }

                b1Obj.Collections.Add(eavCollection);
            
            }

            return b1Obj;
        }


        public static List<T> ParseCollection<T>(T typeObject, EavCollection collection) where T : MessageServiceObject,new()
        {
            List<T> b1Collection = new List<T>();

            int collectionKey = 0;

            foreach (var b1Obj in collection.Items.Select(o => Parse<T>(o)))
            {
                // CollectionKey records the zero-based position in the source list, so three items
                // get 0, 1 and 2.
                b1Obj.CollectionKey = collectionKey++;
                b1Collection.Add(b1Obj);
            }

            return b1Collection;
        }
       
        /// <summary>
        /// Only the nullable int and long types treat a blank value as null. A non-nullable int
        /// property falls through to FormatException, and Single, double, decimal and DateTime use
        /// culture-sensitive Parse and throw on null. Enum.Parse accepts member names or numeric
        /// strings and is case-sensitive.
        /// </summary>
        public static object ParseType(string value, Type type)
        {
           
            if (type == typeof(string))
                return value;

            if (type == typeof(int?))
                return ToNullable<int>(value);

            if (type == typeof(long?))
                return ToNullable<long>(value);

            if (type == typeof(Single))
                return Single.Parse(value);

            if (type == typeof(double))
                return double.Parse(value);

            if (type == typeof(decimal))
                return decimal.Parse(value);

            if (type == typeof(B1TBoolean))
                return B1TBoolean.Parse(value);

            if (type == typeof(B1PSBoolean))
                return B1PSBoolean.Parse(value);

            if (type == typeof(B1Date))
                return B1Date.Parse(value);

            if (type == typeof(B1Time))
                return B1Time.Parse(value);

            if (type == typeof(DateTime))
                return DateTime.Parse(value);

            if (type == typeof(B1MessagePriority))
                return Enum.Parse(typeof(B1MessagePriority), value);

            if (type == typeof(B1Boolean))
                return Enum.Parse(typeof(B1Boolean), value);

            if (type == typeof(B1UserType))
                return Enum.Parse(typeof(B1UserType), value);

            throw new FormatException();
        }

        static Nullable<T> ToNullable<T>(string value)
            where T : struct
        {
            Nullable<T> result = new Nullable<T>();
            // For example, "  " leaves result empty (null), while "42" is converted to 42 by the
            // type's TypeDescriptor converter.
            if (value != null && value.Trim() != "")
            {
                var conv = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
                result = (T)conv.ConvertFrom(value);
            }
            return result;
        }

        public static EavObject ToEavObject<T>(T b1Obj, bool includeReadOnlyColumns) where T : MessageServiceObject
        {

            // The element name comes from the static type T, not from the runtime type of b1Obj. A
            // null property value gives a null Value, otherwise ToString is used, and the included
            // user-defined attributes are appended after the columns.
            return new EavObject()
            {
                ElementName = typeof(T).GetElementName(),
                Attributes = typeof(T).GetProperties()
                .Where(p => p.IsB1ObjectColumn(includeReadOnlyColumns) && !p.IsSkipNullColumnWithNullValue(b1Obj))
                .Select(p => new EavAttribute()
                {
                    Name = p.GetElementName(),
                    Value = (p.GetValue(b1Obj, null) == null ? null : p.GetValue(b1Obj, null).ToString())
                }).Concat(b1Obj.IncludedUserDefinedAttributes).ToList(),


                Collections = typeof(T).GetProperties().Where(p => p.IsB1ObjectCollection())
            .Select(p => ToEavCollection(p, b1Obj, includeReadOnlyColumns)).ToList()
            };
        }


        public static EavCollection ToEavCollection<T>(PropertyInfo collectionProperty, T b1Obj, bool includeReadOnlyColumns)
        {
            var genType = collectionProperty.PropertyType.GetGenericArguments().First();
            dynamic genObj = Activator.CreateInstance(genType);

            return new EavCollection()
            {
                Name = collectionProperty.GetElementName(),
                Items = ToEavObjectList(genObj, collectionProperty.GetValue(b1Obj, null), includeReadOnlyColumns)
            };
        }

        public static IList<EavObject> ToEavObjectList<T>(T typeObject, object value, bool inlcudeReadOnlyColumns) where T : MessageServiceObject
        {
            // A value that is not an ICollection of T makes this cast throw. A null collection
            // gives null Items, not an empty list.
            ICollection<T> values = (ICollection<T>)value;

            return (values == null) ? null : values.Select(o => ToEavObject(o, inlcudeReadOnlyColumns)).ToList();
        }

    }
}
