/*
 * Sends a UDTBatch as one request to udt/batch.aspx. Each action's UDT is converted to an
 * EavObject and serialized. The result is wrapped in an Action element carrying the action's id,
 * method, the fixed type UDT, its udtType and, when present, its key. The Actions are collected in
 * order under a Batch root.
 */
using System;
using System.Xml.Linq;
using B1WebClientAPI.DOL;
using B1ServerEnabler.Utils.Extensions;
using B1WebClientAPI.Utilities.Parsers;
using B1WebClientAPI.Utilities.Serializers;
using B1WebClientAPI.Utilities.Uri;

namespace B1WebClientAPI.DAL.Managers
{
    internal class B1UDTBatchManager : BaseManager
    {
        internal string Send(UDTBatch batch)
        {
            UriPathBuilder urlBuilder = new UriPathBuilder();
            urlBuilder.AppendFolder("udt", true);
            urlBuilder.AppendFile("batch.aspx");

            XDocument queryStringXML = SerializeBatchToXML(batch);
            return ExecuteRequest(urlBuilder, queryStringXML.ToString()).ToString();
        }

        private static XDocument SerializeBatchToXML(UDTBatch batch)
        {
            // An empty Actions list still yields a document with an empty Batch root.
            XElement xBatch = new XElement("Batch");
            var serializer = new B1UDTXmlSerializer();
            foreach (UdtBatchAction act in batch.Actions)
            {
                UdtObject udt = act.Udt;
                var obj = B1UDTParser.ConvertToEavObject(udt, false);
                XDocument doc = serializer.Serialize(obj);

                // When Key is null or empty, the null content is ignored by XElement, so the key
                // attribute is omitted rather than written empty.
                XElement xaction = new XElement("Action",
                                               new XAttribute("id", act.Id),
                                               new XAttribute("method", act.Method.ToString()),
                                               new XAttribute("type", "UDT"),
                                               new XAttribute("udtType", act.UdtType),
                                               string.IsNullOrEmpty(act.Key) ? null : new XAttribute("key", act.Key));
                xaction.Add(doc.Root);
                xBatch.Add(xaction);
            }
            return new XDocument(xBatch);
        }

    }
}
