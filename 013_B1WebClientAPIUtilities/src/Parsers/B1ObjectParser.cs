using System;
using System.Reflection;
using System.Collections.Generic;
using B1WebClientAPI.DOL;
using B1WebClientAPI.DOL.Reflection;
using System.Linq;

namespace B1WebClientAPI.Utilities.Parsers
{
    /// <summary>
    /// Reflection mapper between EavObject records and typed B1Object subclasses. Properties are
    /// matched to attributes and collections by element name.
    /// </summary>
    public class B1ObjectParser
    {
        /// <summary>
        /// Parses an EavObject into a subclass of B1Object, representing an object in the object-relational model.
        /// </summary>
        /// <typeparam name="T">Subclass type of B1Object.</typeparam>
        /// <param name="eavObj">EavObject</param>
        /// <returns>B1Object subclass</returns>
        public static T Parse<T>(EavObject eavObj) where T : B1Object, new()
        {
            // Every attribute and collection is also copied as-is into the object, so names with
            // no matching property are not lost.
            T b1Object = new T();

            // Inspect the properties of the B1 Object. Attributes mapped to properties
            IEnumerable<PropertyInfo> columnElementMembers = typeof(T).GetProperties().Where(p => p.IsB1ObjectColumn());
            foreach (EavAttribute attribute in eavObj.Attributes)
            {
                // Find the attribute in the B1 Object
                var property = columnElementMembers.FirstOrDefault(p => p.GetElementName() == attribute.Name);

                // Handle UDFs
                if (property == null)
                {
                    // An attribute with no matching column property is kept as user-defined only
                    // when its name starts with "U_". Any other unmatched attribute is kept only
                    // in Attributes.
                    if (attribute.Name.StartsWith("U_"))
                        b1Object.UserDefinedAttributes.Add(attribute);
                } 
                else
                {
                    // FieldParserUtil converts the raw string to the property's declared type. A
                    // format error propagates out of Parse.
                    property.SetValue(b1Object, FieldParserUtil.ParseType(attribute.Value, property.PropertyType), null);
                }

                // Always add it to attributes
                b1Object.Attributes.Add(attribute);
            }

            // Collections are a one-to-many relationship to other B1 Objects
            IEnumerable<PropertyInfo> collectionElementMembers = typeof(T).GetProperties().Where(p => p.IsB1ObjectCollection());
            foreach (EavCollection collection in eavObj.Collections)
            {
                // Find the property in the B1 Object
                var property = collectionElementMembers.FirstOrDefault(p => p.GetElementName() == collection.Name);

                // Handle UDFs
                if (property == null)
                {
                    if (collection.Name.StartsWith("U_"))
                        b1Object.UserDefinedCollections.Add(collection);
                }
                else
                {
                    try
                    {
                        // Use dynamic invocation on ParseCollection
                        dynamic itemInstance = Activator.CreateInstance(property.PropertyType.GetGenericArguments().First());
                        property.SetValue(b1Object, ParseCollection(itemInstance, collection), null);
                    }
                    catch (ParserException pEx)
                    {
                        // Parser and format errors are rethrown so they are not wrapped as a
                        // generic collection failure below. Rethrowing this way resets the stack
                        // trace.
                        throw pEx;
                    }
                    catch(FormatException pEx)
                    {
                        throw pEx;
                    }
                    catch
                    {
                        // Any other failure, such as a property type without a generic argument or
                        // one that List<T> cannot be assigned to, is reported as a
                        // ParserException.
                        throw new ParserException("Failure to parse collection; property type must implement ICollection<T> where T : B1Object");
                    }
                }

                // Always add it to collection
                b1Object.Collections.Add(collection);
            }

            return b1Object;
        }

        /// <summary>
        /// Performs the parse operation on each collection item.
        /// </summary>
        /// <typeparam name="T">Subclass of B1Object.</typeparam>
        /// <param name="typeObject">T object.</param>
        /// <param name="collection">EavCollection.</param>
        /// <returns>List of T instances.</returns>
        public static List<T> ParseCollection<T>(T typeObject, EavCollection collection) where T : B1Object,new()
        {
            List<T> parsedList = new List<T>();
            // Process each EavObject as a B1Object (with attributes)
            int key = 0;
            // Each item is fully parsed, including its own nested collections, before its key is
            // set.
            foreach (T parsedObject in collection.Items.Select(o => Parse<T>(o)))
            {
                // Keys follow item order from zero, e.g. three items get 0, 1 and 2. The counter
                // restarts for each collection.
                parsedObject.CollectionKey = key++;
                parsedList.Add(parsedObject);
            }
            return parsedList;
        }

        /// <summary>
        /// Converts a B1 Object into its EavObject BOL representation.
        /// </summary>
        /// <typeparam name="T">Subclass of B1Object.</typeparam>
        /// <param name="b1Obj">Instance of B1Object subclass.</param>
        public static EavObject ToEavObject<T>(T b1Obj, bool includeReadOnlyColumns) where T : B1Object
        {
            return ConvertToEavObject(b1Obj, includeReadOnlyColumns);
        }

        public static EavObject ConvertToEavObject(B1Object b1Obj, bool includeReadOnlyColumns)
        {
            Type b1Type = b1Obj.GetType();

            return new EavObject()
            {
                // Get element name
                ElementName = b1Type.GetElementName(),

                // Get column representation of the object
                Attributes =
                b1Type.GetProperties()
                .Where(p => p.IsB1ObjectColumn(includeReadOnlyColumns) && !p.IsSkipNullColumnWithNullValue(b1Obj) && p.IsNotNullKeyAttribute(b1Obj) && !p.IsUserDefinedAttributeOverride(b1Obj))
                .Select(p => new EavAttribute()
                {
                    Name = p.GetElementName(),
                    Value = p.GetValue(b1Obj, null) == null ? null : p.GetValueExt(b1Obj)
                }).Concat(b1Obj.IncludedUserDefinedAttributes).ToList(),

                // Get collection representation of the object
                Collections =
                b1Type.GetProperties()
                .Where(p => p.IsB1ObjectCollection())
                .Select(p => ToEavCollection(p, b1Obj, includeReadOnlyColumns)).ToList()
            };

        }

        /// <summary>
        /// Converts B1Object collection into its EavCollection representation.
        /// </summary>
        /// <typeparam name="T">Subclass of B1Object.</typeparam>
        /// <param name="collectionProperty">PropertyInfo of collection</param>
        /// <param name="b1Obj">B1 Object.</param>
        /// <returns>EavCollection.</returns>
        public static EavCollection ToEavCollection<T>(PropertyInfo collectionProperty, T b1Obj, bool includeReadOnlyColumns)
        {
            // The instance only fixes T for ToEavObjectList through dynamic binding. Its own
            // values are not used.
            dynamic itemInstance = Activator.CreateInstance(collectionProperty.PropertyType.GetGenericArguments().First());
            return new EavCollection()
            {
                Name = collectionProperty.GetElementName(),
                Items = ToEavObjectList(itemInstance, collectionProperty.GetValue(b1Obj, null), includeReadOnlyColumns),
            };
        }

        /// <summary>
        /// Creates an EavObject from each member of the collection.
        /// </summary>
        /// <typeparam name="T">Subclass of B1Object.</typeparam>
        /// <param name="typeObject">Typeobject of T.</param>
        /// <param name="value">Collection.</param>
        /// <returns>List of EavObject representations.</returns>
        public static IList<EavObject> ToEavObjectList<T>(T typeObject, object value, bool inlcudeReadOnlyColumns) where T : B1Object
        {
            if (value != null)
            {
                // The cast throws InvalidCastException if the property value does not implement
                // ICollection of the item type.
                ICollection<T> collection = (ICollection<T>)value; //cast to get enumerable
                return collection.Select(o => ToEavObject(o, inlcudeReadOnlyColumns)).ToList();
            }
            // A null collection property gives null Items, not an empty list.
            return null;
        }

    }
}
