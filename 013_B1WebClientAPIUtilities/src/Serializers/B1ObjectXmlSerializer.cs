/*
 * Converts Eav objects to and from the BOM/BO XML layout. Serialize flattens the object tree
 * through AddObjectToList, then writes an AdmInfo block with the numeric object type and version
 * 2, followed by one element per ElementName group holding a row per object. DeserializeRaw and
 * Deserialize read that layout back as a header object with one level of collections. Deserialize
 * first checks a reply status and throws on an error.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using B1WebClientAPI.DOL;
using B1WebClientAPI.Utilities.Parsers;

namespace B1WebClientAPI.Utilities.Serializers
{
    /// <summary>
    /// An XML serializer and deserializer for Eav Objects
    /// </summary>
    public class B1ObjectXmlSerializer
    {

        /// <summary>
        /// Serializes Eav Objects into XML
        /// </summary>
        /// <param name="eavObject">The Eav Object to serialize</param>
        /// <param name="objectType">The type of the B1 Object</param>
        /// <returns>The XML version of the Generic Objects</returns>
        public XDocument Serialize(EavObject eavObject, B1ObjectType objectType)
        {
            // A list of pairs rather than a dictionary keeps groups in first-seen order, which
            // fixes the order of elements in the output.
            var objectsToSerialize = new List<KeyValuePair<string, List<EavObject>>>();
            AddObjectToList(objectsToSerialize, eavObject);

            // Example: root A with lines L1 and L2 named L gives AdmInfo, then A with one row,
            // then L with two rows. Rows hold only attributes as child elements, never
            // collections.
            return new XDocument
            (
                new XElement("BOM"
                    , new XElement("BO"
                                   , new XElement("AdmInfo",
                                                    new XElement("Object", (int)objectType),
                                                    new XElement("Version", 2)
                                                  )
                                   , objectsToSerialize.Select(o =>
                                                                    new XElement(o.Key
                                                                              , o.Value.Select(r => new XElement("row"
                                                                                                  , r.Attributes.Select(a =>
                                                                                                                new XElement(a.Name, a.Value)).ToArray())).ToArray<object>())))));
        }

        /// <summary>
        /// Creates a list of all objects to serialize, grouped by element name
        /// </summary>
        /// <param name="objectsToSerialize">A list of objects to serialize</param>
        /// <param name="eavObject">The object to take serialize</param>
        public void AddObjectToList(List<KeyValuePair<string, List<EavObject>>> objectsToSerialize, EavObject eavObject)
        {
            KeyValuePair<string, List<EavObject>> thisObject;
            // Objects with the same ElementName anywhere in the tree share one group.
            if (objectsToSerialize.Any(o => o.Key == eavObject.ElementName))
            {
                thisObject = objectsToSerialize.First(o => o.Key == eavObject.ElementName);
            }
            else
            {
                thisObject = new KeyValuePair<string, List<EavObject>>(eavObject.ElementName, new List<EavObject>());
                objectsToSerialize.Add(thisObject);
            }

            // thisObject is a copy of the struct, but its Value is the same List held in
            // objectsToSerialize, so the add lands in the stored group.
            thisObject.Value.Add(eavObject);

            // Children are visited depth-first after their parent, so when called from Serialize
            // the root forms the first group. Collections with null Items are skipped.
            foreach (var obj in
                eavObject.Collections.Where(v => v.Items != null)
                    .SelectMany(o => o.Items))
            {
                AddObjectToList(objectsToSerialize, obj);
            }
        }

        /// <summary>
        /// Deserializes an Xml document into Eav objects
        /// </summary>
        /// <param name="doc">The Xml document to deserialize.</param>
        public EavObject DeserializeRaw(XDocument doc)
        {
            var result = new EavObject();

            // Single throws unless exactly one BO exists. Index 1 skips the AdmInfo child that
            // Serialize writes first and takes the header group, whose first row alone supplies
            // the header attributes.
            var root = doc.Descendants("BO").Single().Elements().ElementAt(1);

            result.ElementName = root.Name.ToString();
            result.Attributes = DeserializeObjectAttributes(root.Element("row"));

            var collectionElements = root.ElementsAfterSelf();

            // Each child of a later sibling becomes an item named after the collection, not after
            // itself. Nested collections are not read.
            result.Collections = collectionElements.Select(o => new EavCollection
            {
                Name = o.Name.ToString(),
                Items = o.Elements().Select(e =>
                                                new EavObject { ElementName = o.Name.ToString(), Attributes = DeserializeObjectAttributes(e) })
                                                .ToList()
            }).ToList();

            return result;
        }

        /// <summary>
        /// Deserializes an Xml document into Eav objects wrapped with a reply envelope
        /// </summary>
        /// <param name="doc">The Xml document to deserialize.</param>
        public EavObject Deserialize(XDocument doc)
        {
            var result = new EavObject();
            XNamespace nSpace = B1ServerEnabler.Utils.WireNamespaces.B1Reply;
            // On ERROR, the payload's message becomes a ParserException. Its inner exception
            // message joins the exceptionType and stackTrace elements as XML markup.
            if (doc.Descendants(nSpace + "status").FirstOrDefault().Value == "ERROR")
            {
                var payload = doc.Descendants(nSpace + "payload").FirstOrDefault();
                var message = payload.Element("message");
                var exceptionType = payload.Element("exceptionType");
                var stackTrace = payload.Element("stackTrace");
                throw new ParserException(message.Value, new System.Exception(string.Format("{0} - {1}",exceptionType, stackTrace)));
            }

            var root = doc.Descendants("BO").Single().Elements().ElementAt(1);

            result.ElementName = root.Name.ToString();
            result.Attributes = DeserializeObjectAttributes(root.Element("row"));

            var collectionElements = root.ElementsAfterSelf();

            result.Collections = collectionElements.Select(o => new EavCollection
            {
                Name = o.Name.ToString(),
                Items = o.Elements().Select(e =>
                                                new EavObject { ElementName = o.Name.ToString(), Attributes = DeserializeObjectAttributes(e) })
                                                .ToList()
            }).ToList();

            return result;
        }

        private IList<EavAttribute> DeserializeObjectAttributes(XElement rootElement)
        {
            // A child carrying a nil attribute with no namespace and a value of true in any case
            // yields a null Value. An empty element without it yields an empty string.
            return rootElement.Elements().Select(o => new EavAttribute
            {
                Name = o.Name.ToString(),
                Value = (o.Attribute(XName.Get("nil")) != null && o.Attribute(XName.Get("nil")).Value.Equals("true", System.StringComparison.OrdinalIgnoreCase)) ? null : o.Value
            }).ToList();
        }
    }
}
