/*
 * Runs named queries on the service as GET requests and shapes the results as EavObjects, mobile
 * objects, expando rows, raw XML, JSON text or a DataSet. The XML forms share
 * ExecuteQueryAsXMLDocument, which goes through the base class GET and its cache. The JSON form
 * uses the uncached JSON request. The JSON and DataSet forms add one extra query parameter to the
 * caller's list and throw when the parsed reply reports ERROR.
 */
using B1WebClientAPI.DOL;
using B1WebClientAPI.Utilities.Serializers;
using B1WebClientAPI.Utilities.Uri;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Dynamic;
using System.IO;
using System.Data;
using B1ClientEnabler.Core.UOW;

namespace B1WebClientAPI.DAL.Managers
{
    class B1QueryManager : BaseManager
    {

        internal IEnumerable<EavObject> ExecuteQuery(string query, params KeyValuePair<string, object>[] parameters)
        {
            var response = ExecuteQueryAsXMLDocument(query, parameters, "query");

            var serializer = new B1QueryXmlSerializer();
            return serializer.Deserialize(response);
        }

        internal IEnumerable<MobileEavObject> ExecuteMobileQuery(string query, params KeyValuePair<string, object>[] parameters)
        {
            var response = ExecuteQueryAsXMLDocument(query, parameters, "query");

            var serializer = new B1MobileQueryXmlSerializer();
            return serializer.Deserialize(response);
        }

        private XDocument ExecuteQueryAsXMLDocument(string query, KeyValuePair<string, object>[] parameters, string objectType)
        {
            UriPathBuilder pathBuilder = new UriPathBuilder();
            pathBuilder.AppendFolder(objectType, true);
            // The query name is used as the file part of the path after the objectType folder,
            // with no ".aspx" added here.
            pathBuilder.AppendFile(query);
            

            // A KeyValuePair array binds to the params GET overload, so this request may be
            // answered from the cache.
            return ExecuteRequest(pathBuilder, parameters);
        }

        internal IEnumerable<dynamic> ExecuteQueryAsExpando(string query, params KeyValuePair<string, object>[] parameters)
        {

            var queryResults = ExecuteQuery(query, parameters);

            List<dynamic> expandoResults = new List<dynamic>();

            int i = 0;
            foreach (var eavObj in queryResults)
            {
                dynamic expandoObj = new ExpandoObject();
                IDictionary<string, object> dictionary = expandoObj as IDictionary<string, object>;

                // Each row gets a 0-based "key" first, so three rows carry 0, 1 and 2; an
                // attribute named "key" overwrites it, and a repeated attribute name keeps the
                // last value.
                dictionary["key"] = i++;
                foreach (var attr in eavObj.Attributes)
                {
                    dictionary[attr.Name] = attr.Value;
                }
                expandoResults.Add(expandoObj);
            }

            return expandoResults;
        }

        internal string ExecuteQueryAsXML(string query, params KeyValuePair<string, object>[] parameters)
        {

            var response = ExecuteQueryAsXMLDocument(query, parameters, "query");

            XNamespace rns = REPLY_NAMESPACE;
            // Returns only the querydata element inside payload; if it is missing, FirstOrDefault
            // gives null and ToString throws NullReferenceException.
            return response.Elements(rns + "response").Elements(rns + "payload").Elements("querydata").FirstOrDefault().ToString();
        }

        internal string ExecuteQueryAsJson(string query, KeyValuePair<string, object>[] parameters, string objectType)
        {
            UriPathBuilder pathBuilder = new UriPathBuilder();
            pathBuilder.AppendFolder(objectType, true);
            pathBuilder.AppendFile(query);
            

            // Copy the caller's parameters into an array one longer and put
            // accept=application/json last: two parameters give three entries, and a null list
            // gives just the accept entry.
            int NParam = (parameters == null) ? 1 : parameters.Length + 1;
            var newParameters = new KeyValuePair<string, object>[NParam];
            if (parameters != null)
                parameters.CopyTo(newParameters, 0);
            newParameters[NParam - 1] = new KeyValuePair<string, object>("accept", "application/json");

            var response = ExecuteRequestJson(pathBuilder, newParameters);
            var output = new B1Data();

            output.InitJson(response);

            // The status comes from B1Data parsing the reply, so a service-side error surfaces
            // here as an exception carrying the URI and message.
            if (output.Status == B1Status.ERROR)
            {
                throw new Exception(
                    String.Format("An error has occurred calling {0}: {1} \n {2}", 
                    output.URI, output.ErrorMessage,output.PayloadJSON)
                     );
            }
            return output.PayloadJSON; 
          
            
        }

        internal System.Data.DataSet ExecuteQueryAsDataSet(string query, KeyValuePair<string, object>[] parameters, string objectType)
        {
            int NParam = (parameters == null) ? 1 : parameters.Length + 1;
            var newParameters = new KeyValuePair<string, object>[NParam];
            if (parameters != null)
                parameters.CopyTo(newParameters, 0);
            // Same widening as the JSON form, adding format=dataset as the final query parameter.
            newParameters[NParam - 1] = new KeyValuePair<string, object>("format", "dataset");
            var responseXML = ExecuteQueryAsXMLDocument(query, newParameters, objectType);
            var output = new B1Data();
            output.Init(responseXML.ToString()); 

            var dataOutput = new DataSet();
            if (output.Status == B1Status.ERROR)
            {
                throw new Exception(
                    String.Format("An error has occurred calling {0}: {1} \n {2}",
                    output.URI, output.ErrorMessage, output.PayloadJSON)
                     );
            }
            else
            {
                var strReader = new StringReader(output.PayloadXML);
                // DTD processing is ignored and no resolver is set, so loading the payload
                // resolves no external entities.
                var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                using (var xmlReader = XmlReader.Create(strReader, readerSettings))
                {
                    dataOutput.ReadXml(xmlReader);
                }
            }
            return dataOutput;
        }

    }

   
}
