/*
 * Builds a list of T from a UDT payload. It creates one instance per child of the UDTdata root,
 * and each instance loads itself from that child's XML.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace B1ClientEnabler.Core.Data
{
    public class UDTManager
    {
        public static List<T> DeserializeUDTObjectFromB1XML<T>(string payloadXML) where T : BaseUDTClass, new()
        {
            List<T> udts = new List<T>();

            // Elements() on the document yields only the root, so a root not named UDTdata gives
            // an empty list.
            var result = from a in (from b in XDocument.Parse(payloadXML).Elements()
                                    where b.Name == "UDTdata"
                                    select b).Elements()
                         select a;

            foreach (XElement element in result)
            {
                T newInstance = new T();
                newInstance.LoadFromXML(element.ToString());
                udts.Add(newInstance);
            }

            return udts;
        }
    }
}
