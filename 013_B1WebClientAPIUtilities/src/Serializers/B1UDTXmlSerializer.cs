/*
 * Flattens an EavObject tree into a single UDTEntry XML element and reads such a document back.
 * Serialize calls AddObjectToList, which walks the object and, recursively, the items of every
 * non-null collection, grouping objects by ElementName in first-seen order. It then writes every
 * attribute of every object as a direct child of UDTEntry, so the nesting is not kept. Deserialize
 * reads the UDTEntry children as attributes and treats elements after UDTEntry as collections.
 */
using B1WebClientAPI.DOL;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace B1WebClientAPI.Utilities.Serializers
{
    public class B1UDTXmlSerializer
    {
        public XDocument Serialize(EavObject eavObject)
        {
            var objectsToSerialize = new List<KeyValuePair<string, List<EavObject>>>();
            AddObjectToList(objectsToSerialize, eavObject);            

            return new XDocument(
                new XElement("UDTEntry", objectsToSerialize.Select(o => o.Value.Select(r =>
                {
                    return r.Attributes.Select(a => new XElement(a.Name, a.Value)).ToArray();
                })).ToArray()
          ));
        }

        public void AddObjectToList(List<KeyValuePair<string, List<EavObject>>> objectsToSerialize, EavObject eavObject)
        {
            KeyValuePair<string, List<EavObject>> group;
            // KeyValuePair is a struct, but its Value is a list reference, so adding through the
            // copied group still updates the list stored in objectsToSerialize.
            if (objectsToSerialize.Any(o => o.Key == eavObject.ElementName))
            {
                group = objectsToSerialize.First(o => o.Key == eavObject.ElementName);
            }
            else
            {
                group = new KeyValuePair<string, List<EavObject>>(eavObject.ElementName, new List<EavObject>());
                objectsToSerialize.Add(group);
            }
            group.Value.Add(eavObject);

            // Recursion goes as deep as the nesting; an object reachable through two collections
            // is added twice.
            foreach (var obj in eavObject.Collections.Where(v => v.Items != null).SelectMany(o => o.Items))
            {
                AddObjectToList(objectsToSerialize, obj);
            }
        }

        public EavObject Deserialize(XDocument doc)
        {
            EavObject eavObject = new EavObject();

            var rootElement = doc.Descendants("UDTEntry").Single();
            eavObject.ElementName = rootElement.Name.ToString();
            eavObject.Attributes = DeserializeObjectAttributes(rootElement);
            // Only siblings that follow UDTEntry count as collections; a document made by
            // Serialize has UDTEntry as its root, so Collections comes back empty.
            var collectionElements = rootElement.ElementsAfterSelf();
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
