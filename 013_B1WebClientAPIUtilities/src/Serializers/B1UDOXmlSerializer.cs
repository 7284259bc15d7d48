/*
 * Converts an EavObject tree to and from a UDO XML document. Serialize first wraps the object with
 * CreateSerializableObject, which keeps only collections whose Items are not null. It then writes
 * a UDO root holding one element for the object, with a child per attribute and a child per
 * collection, each collection holding one element per item. Deserialize works the other way: it
 * finds the element named udoName and rebuilds attributes and collections from its children, and
 * DeserializeObjectAttributes turns each child element into a name/value pair. No state is kept
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using B1WebClientAPI.DOL;

namespace B1WebClientAPI.Utilities.Serializers
{
    public class B1UDOXmlSerializer
    {
        /// <summary>
        /// Intermediate shape used only by Serialize: the base object plus its collections, keyed
        /// by collection name.
        /// </summary>
        private class UDOBeforeSerialize
        {
            private Dictionary<string, IList<EavObject>> _collections;

            public EavObject UDOBase { get; set; }
            public Dictionary<string, IList<EavObject>> Collections
            {
                get
                {
                    return _collections;
                }
                set
                {
                    _collections = value;
                }
            }

            /// <summary>
            /// Starts with an empty dictionary so that CreateSerializableObject can add to
            /// Collections without a null check.
            /// </summary>
            public UDOBeforeSerialize()
            {
                _collections = new Dictionary<string, IList<EavObject>>();
            }
        }

        public XDocument Serialize(EavObject eavObject, string udoName)
        {
            var serializable = CreateSerializableObject(eavObject);

            // For example, attribute Code=1 plus one item in LinesCollection gives
            // <UDO><Obj><Code>1</Code><LinesCollection><Item>…</Item></LinesCollection></Obj></UDO>,
            // with attributes written before collections.
            return new XDocument(
                new XElement("UDO",               
                    new XElement(serializable.UDOBase.ElementName,
                        serializable.UDOBase.Attributes.Select(a => new XElement(a.Name, a.Value)).ToArray(),
                        serializable.Collections.Select(c => new XElement(c.Key,
                            (c.Value.Select(e => new XElement(e.ElementName, e.Attributes.Select(a => new XElement(a.Name, a.Value)).ToArray()))))))));
        }

        private UDOBeforeSerialize CreateSerializableObject(EavObject baseUdoObject)
        {
            var serializableObject = new UDOBeforeSerialize();
            serializableObject.UDOBase = baseUdoObject;

            // Dictionary.Add throws on a repeated collection name, so collection names must be
            // unique; a collection with null Items is dropped rather than written as an empty
            // element.
            foreach (var col in baseUdoObject.Collections)
            {
                if (col.Items != null)
                {
                    serializableObject.Collections.Add(col.Name, col.Items);
                }
            }
            return serializableObject;
        }

        public EavObject Deserialize(XDocument doc, string udoName)
        {
            EavObject eavObject = new EavObject();

            // Single throws unless exactly one element named udoName exists; Attributes are read
            // from its children other than the collection elements below.
            var rootElement = doc.Descendants(udoName).Single();
            // ElementAt(0) throws if the udoName element has no children; its first child anchors
            // the sibling search for collection elements below.
            var baseElement = rootElement.Elements().ElementAt(0);
            eavObject.ElementName = rootElement.Name.ToString();
            // The first child is kept even if its name contains Collection, and every later child
            // whose name contains it is dropped, so collections do not also appear as attributes.
            eavObject.Attributes = DeserializeObjectAttributes(rootElement).Where((a, i) => i == 0 || !a.Name.Contains("Collection")).ToList();
            var collectionElements = baseElement.ElementsAfterSelf().Where(p => p.Name.ToString().Contains("Collection"));

            // Every item takes its collection's name as ElementName, not the name of the item
            // element itself.
            eavObject.Collections = collectionElements.Select(o => new EavCollection
            {
                Name = o.Name.ToString(),
                Items = o.Elements().Select(e => new EavObject
                {
                    ElementName = o.Name.ToString(),
                    Attributes = DeserializeObjectAttributes(e)
                })
                .ToList()
            })
            .ToList();

            return eavObject;
        }

        /// <summary>
        /// Reads direct children only; a child that has nested elements gets their concatenated
        /// text as its Value.
        /// </summary>
        private IList<EavAttribute> DeserializeObjectAttributes(XElement rootElement)
        {
            return rootElement.Elements().Select(o => new EavAttribute
            {
                Name = o.Name.ToString(),
                Value = o.Value
            })
            .ToList();
        }
    }
}
