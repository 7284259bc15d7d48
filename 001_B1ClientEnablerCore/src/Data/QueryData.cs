/*
 * Turns the rows of a query payload into a key/text dictionary sorted by key, reading both values
 * from named child paths of each row.
 */
using Microsoft.Practices.EnterpriseLibrary.Caching.Expirations;
using System;
using System.Collections;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace B1ClientEnabler.Core.Data
{
    public class QueryData : B1Data
    {
        public QueryData()
            : base()
        {
        }

        public IDictionary ReturnCodeList(string valueField, string textField)
        {
            IDictionary list = new SortedList();
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(PayloadXML);
            // The relative path is evaluated from the document node, so rows are found only under
            // a querydata root.
            XmlNodeList Nodes = doc.SelectNodes("querydata/data/row");
            foreach (XmlNode Node in Nodes)
            {
                string key = ReturnValueFromNode(Node, valueField);
                string value = ReturnValueFromNode(Node, textField);
                // The first row with a given key wins: rows keyed B, A, B produce A then B, with
                // the first B's text. A row lacking the value field gets the key "".
                if(!list.Contains(key))
                    list.Add(key, value);
            }
            return list;
        }
        private string ReturnValueFromNode(XmlNode node, string path)
        {
            string result = "";
            XmlNode Node = node.SelectSingleNode(path);
            if (Node != null)
            {
                result = Node.InnerText;
            }
            return result;
        }
    }
}
