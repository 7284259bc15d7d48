using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using B1WebClientAPI.DOL;
using System.Reflection;
using B1WebClientAPI.DOL.Reflection;
using B1WebClientAPI.Models;

namespace B1WebClientAPI.Utilities.Parsers
{
    public class B1UDTParser
    {
        public static T Parse<T>(EavObject eavObj)
            where T : UdtObject, new()
        {
            T genericObj = new T();

            IEnumerable<PropertyInfo> properties = typeof(T).GetProperties()
                .Where(p => p.IsUdtObjectColumn());
            foreach (EavAttribute attribute in eavObj.Attributes)
            {
                var property = properties.FirstOrDefault(p => p.GetElementName() == attribute.Name);

                if (property == default(PropertyInfo)) 
                {
                    // Only adding user defined attributes
                    if(attribute.Name.StartsWith("U_"))
                    {
                        genericObj.UserDefinedAttributes.Add(attribute);
                    }
                }
                else
                {
                    property.SetValue(genericObj, FieldParserUtil.ParseType(attribute.Value, property.PropertyType), null);
                }
                genericObj.Attributes.Add(attribute);
            }

            IEnumerable<PropertyInfo> collectionProperties = typeof(T).GetProperties()
                .Where(p => p.IsUdtObjectCollection());
            foreach (var collection in eavObj.Collections)
            {
                var property = collectionProperties.FirstOrDefault(p => p.GetElementName() == collection.Name);

                if (property == default(PropertyInfo)) 
                {
                    // Only adding user defined collections
                    if(collection.Name.StartsWith("U_"))
                    {
                        genericObj.UserDefinedCollections.Add(collection);
                    }
                }   
                else
                {
                    // Get parameter to use for parsing list for generic 
                    try {

                            dynamic itemInstance = Activator.CreateInstance(property.PropertyType.GetGenericArguments().First());
                            property.SetValue(genericObj, ParseCollection(itemInstance, collection), null);
                    } 
                    catch (ParserException pEx)
                    {
                        throw pEx;
                    }
                    catch
                    {
                        throw new ParserException("Failure to parse collection; property type must implement ICollection<T> where T : UdtObject");
                    }
                }
                genericObj.Collections.Add(collection);
            }

            return genericObj;
        }


        public static List<T> ParseCollection<T>(T typeObject, EavCollection collection)
            where T : UdtObject, new()
        {
            List<T> items = new List<T>();
            int collectionKey = 0;
            foreach (T udt in collection.Items.Select(o => Parse<T>(o)))
            {
                udt.CollectionKey = collectionKey++;
                items.Add(udt);
            }
            return items;
        }

        public static EavObject ToEavObject<T>(T b1Obj, bool includeReadOnlyColumns)
            where T : UdtObject
        {
            return ConvertToEavObject(b1Obj, includeReadOnlyColumns);
        }

        public static EavObject ConvertToEavObject(UdtObject udt, bool includeReadOnlyColumns)
        {
            Type udtType = udt.GetType();
            return new EavObject()
            {
                ElementName = udtType.GetElementName(),
                Attributes = udtType.GetProperties()
                                    .Where(p => p.IsUdtObjectColumn(includeReadOnlyColumns) && p.IsNotNullKeyAttribute(udt))
                                    .Select(p => new EavAttribute() 
                                    { 
                                        Name = p.GetElementName(),
                                        Value = p.GetValue(udt,null) == default(UdtObject) ? null : p.GetValueExt(udt).ToString()
                                    }).Concat(udt.UserDefinedAttributes).ToList(),
                Collections = udtType.GetProperties()
                                    .Where(p => p.IsUdtObjectCollection())
                                    .Select(p => ToEavCollection(p, udt, includeReadOnlyColumns)).ToList()
            };
        }

        public static EavCollection ToEavCollection<T>(PropertyInfo collectionProperty, T b1Obj, bool includeReadOnlyColumns)
        {
            dynamic itemInstance = Activator.CreateInstance(collectionProperty.PropertyType.GetGenericArguments().First());
            return new EavCollection()
            {
                Name = collectionProperty.GetElementName(),
                Items = ToEavObjectList(itemInstance, collectionProperty.GetValue(b1Obj, null), includeReadOnlyColumns)
            };
        }

        public static IList<EavObject> ToEavObjectList<T>(T typeObject, object value, bool inlcudeReadOnlyColumns)
            where T : UdtObject
        {
            var listValue = (ICollection<T>)value;
            if(listValue != default(object))
            {
                return listValue.Select(o => ToEavObject(o, inlcudeReadOnlyColumns)).ToList();
            }      
            return null;
        }



    }
}
