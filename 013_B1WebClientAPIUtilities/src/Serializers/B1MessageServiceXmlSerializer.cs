using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using B1WebClientAPI.DOL;

namespace B1WebClientAPI.Utilities.Serializers
{
    /// <summary>
    /// An XML serializer for messages sent to the B1 service
    /// </summary>
    public class B1MessageServiceXmlSerializer
    {
        ///<summary>
        /// Serializes Eav objects into XML
        ///</summary>
        ///<param name="eavObject">The Eav object to serialize.</param>
        public XDocument Serialize(EavObject eavObject)
        {

            // Only the root element name is taken from the helper object; the collection
            // dictionary it builds is not used here.
            var root = new XElement(CreateSerializableObject(eavObject).UDOBase.ElementName);
            return new XDocument(BuildXMLCollections(eavObject, root));
        }

        private object BuildXMLCollections(EavObject eavObject, XContainer parent)
        {
            var root = parent;
            // Attributes become child elements in list order; a null value gives an empty element.
            object[] props = eavObject.Attributes.Select(a => new XElement(a.Name, a.Value)).ToArray();
            root.Add(props);
            // Each collection becomes one wrapper element, and each item is serialized recursively
            // into an element named by its own ElementName, so nesting depth follows the object
            // graph.
            parent.Add(eavObject.Collections.Select(x =>
                                                new XElement(x.Name, x.Items.Select(y =>
                                                     BuildXMLCollections(y, new XElement(y.ElementName)))
                                                   )));
            return parent;
        }

        class UDOBeforeSerialize
        {
            public UDOBeforeSerialize()
            {
                Collections = new Dictionary<string, IList<EavObject>>();
            }
            /// <summary>
            /// Holds the base object
            /// </summary>
            public EavObject UDOBase { get; set; }

            /// <summary>
            /// A dictionary that holds the key value pair, where key is the name of the collection and the IList is of B1Objects(GenericObject,) in side the collection
            /// </summary>
            public Dictionary<string, IList<EavObject>> Collections { get; set; }
        }

        /// <summary>
        /// Creates a serializable object from the passed in objects
        /// </summary>
        ///<param name="baseUdoObject">The objects to serialize</param>
        private UDOBeforeSerialize CreateSerializableObject(EavObject baseUdoObject)
        {
            var tmpUdoObject = new UDOBeforeSerialize();
            tmpUdoObject.UDOBase = baseUdoObject;

            // Collections with null Items are skipped; a duplicate collection name makes
            // Dictionary.Add throw ArgumentException.
            foreach (var collection in baseUdoObject.Collections)
            {
                if (collection.Items != null)
                    tmpUdoObject.Collections.Add(collection.Name, collection.Items);
            }

            return tmpUdoObject;
        }


        ///<summary>
        /// Deserializes an Xml document into Eav objects
        ///</summary>
        ///<param name="doc">The Xml document to deserialize.</param>
        ///<param name="udoName">The name of the root Eav object to deserialize.</param>
        public EavObject Deserialize(XDocument doc, string udoName)
        {
            var result = new EavObject();
            // Single throws unless exactly one element with this name exists anywhere in the
            // document.
            var udoRoot = doc.Descendants(udoName).Single();
            // The first child of the root is taken as the header line; ElementAt throws when the
            // root has no children.
            var lineRoot = udoRoot.Elements().ElementAt(0);
            result.ElementName = udoRoot.Name.ToString();
            // Every direct child of the root, the header line included, becomes an attribute
            // holding its joined text value.
            result.Attributes = DeserializeObjectAttributes(udoRoot);

            var collectionElements = lineRoot.ElementsAfterSelf();

            // The name passed on is null when the header line has no following siblings.
            result.Collections = DeserializeObjectCollections(collectionElements, collectionElements.Select(x => x.Name.ToString()).FirstOrDefault());

            return result;
        }

        private IList<EavCollection> DeserializeObjectCollections(IEnumerable<XElement> collectionElements, string eavObjectName)
        {
            var collections = new List<EavCollection>();
            // Collection elements without children are dropped, so empty collections do not
            // round-trip.
            foreach (var collection in collectionElements.Where(x => x.HasElements))
            {
                var tempCollection = new EavCollection();
                tempCollection.Name = collection.Name.ToString();
                tempCollection.Items = new List<EavObject>();

                // Each direct child of the collection element is read as one line.
                foreach (var lineElement in collection.Elements())
                {
                    var currentLine = new EavObject();
                    tempCollection.Items.Add(currentLine);
                    currentLine.ElementName = lineElement.Name.ToString();
                    currentLine.Attributes =
                                DeserializeObjectAttributes(lineElement);
                    // Each direct child of the line with children is treated as a nested collection.
                    var innerCollections = lineElement.Elements().Where(x => x.HasElements);
                    if (innerCollections.Any())
                    {
                        currentLine.Collections = DeserializeObjectCollections(innerCollections, currentLine.ElementName);
                    }
                }
                collections.Add(tempCollection);
            }
            return collections;
        }

        private IList<EavAttribute> DeserializeObjectAttributes(XElement rootElement)
        {
            return rootElement.Elements().Select(o => new EavAttribute
            {
                Name = o.Name.ToString(),
                Value = o.Value
            }).ToList();
        }
    }
}
