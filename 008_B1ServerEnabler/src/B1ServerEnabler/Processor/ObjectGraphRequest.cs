/*
 * Builds a nested object graph from a JSON definition in the form-encoded request body and returns
 * it as XML. PopulateData walks the definition first and runs each embedded query through the
 * query runner. It stores each query's dataset, converted to JSON, under the property name that
 * held it, or "root" for the top level. GetChildren then reads those datasets by the same names.
 * It attaches each nested query's rows to the parent rows they match on the column named by
 * parentId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using B1ServerEnabler.Util;
using B1ServerEnabler.Utils;
using log4net;
using System.Reflection;
using Newtonsoft.Json;
using System.Dynamic;
using System.Xml;
using System.Web;
using System.Collections.Specialized;

namespace B1ServerEnabler.Processor {
	public class ObjectGraphRequest : B1Request {

		private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
		private IQueryRunner qr;

		public ObjectGraphRequest(){}

		public override string ProcessRequest() {

			qr = Runner.GetQueryRunner();

			// DataXML is read as a URL-encoded form, and only its "data" field, a JSON definition,
			// is used.
			NameValueCollection query = HttpUtility.ParseQueryString(DataXML);

			ExpandoObject definition = JsonConvert.DeserializeObject<ExpandoObject>(query.Get("data"));
			Dictionary<string,ExpandoObject> datasets = new Dictionary<string,ExpandoObject>();

			// populate data object
			datasets = PopulateData((IDictionary<string, object>)definition, datasets, qr);

			// Starting at node "root" with no parent, so the top-level rows are not filtered.
			string results = JsonConvert.SerializeObject(GetChildren(definition, datasets, new List<ExpandoObject>()));

			// Wrapping the rows under an "objectgraph" property gives the JSON a single root, and
			// the root element takes the same name.
			XmlDocument doc = JsonConvert.DeserializeXmlNode("{\"objectgraph\":" + results + "}", "objectgraph");

			StringBuilder sb = new StringBuilder();
			XmlWriter xw = new XmlTextWriter(new System.IO.StringWriter(sb));
			doc.WriteTo(xw);
			xw.Flush();

			return sb.ToString();
		}

		/// <summary>
		/// Recurses through nested definition objects. The key of each nested object becomes the
		/// context under which its dataset is stored. For example, {"query":…, "lines":{"query":…}}
		/// fills "root" and "lines". Reusing a key at two levels makes dict.Add throw.
		/// </summary>
		public Dictionary<string,ExpandoObject> PopulateData(IDictionary<string,object> definition, Dictionary<string,ExpandoObject> dict, IQueryRunner qr, string context = null) {

			foreach(string key in definition.Keys) {

				if(key == "query") {
					string query = (string)definition["query"];
					string category = (string)definition["category"];
					NameValueCollection parameters = new NameValueCollection();
					if(definition.Keys.Contains("parameters")) 
						((List<object>)definition["parameters"]).ForEach(x => ((IDictionary<string,object>)x).ToList().ForEach(y => parameters.Add(y.Key, (string)y.Value)));
					parameters.Add("format", "dataset"); // ensure that the parameters will output in a dataset format

					string dataset = qr.RunQuery(category, query, parameters, true);

					// load result for json conversion; the serializer escapes string values itself
					XmlDocument doc = new XmlDocument();
					doc.XmlResolver = null;
					doc.LoadXml(dataset);

					// Omitting the document's root element leaves the table rows as the top-level
					// "Table" property that GetChildren reads.
					string json = JsonConvert.SerializeXmlNode(doc, Newtonsoft.Json.Formatting.None, true);

					dict.Add(context != null ? context : "root", JsonConvert.DeserializeObject<ExpandoObject>(json));
				}

				if(definition[key].GetType() == typeof(ExpandoObject)) dict = PopulateData(definition[key] as IDictionary<string,object>, dict, qr, key);
			}
			return dict;
		}

		/// <summary>
		/// Adds to graph the rows of the dataset stored under node, filtered against the parent
		/// row. It then recurses for every nested definition key on each added row and returns the
		/// same list.
		/// </summary>
		private List<ExpandoObject> GetChildren(ExpandoObject definition, Dictionary<string, ExpandoObject> datasets, List<ExpandoObject> graph, ExpandoObject parent = null, string node = "root") {

			// read string, get query results
			if(datasets.ContainsKey(node)) {
				IDictionary<string,object> dict = definition;
				IDictionary<string, object> parentDict = parent;
				string parentId = dict.ContainsKey("parentId") ? dict["parentId"].ToString() : null;
				dynamic result = datasets[node];
				// XML-to-JSON conversion turns one row element into an object and repeated ones
				// into a list. With no rows there is no Table key and nothing is added.
				if(((IDictionary<string,object>)result).ContainsKey("Table")) {
					if(result.Table is ExpandoObject) {
						// parentId names a column that must hold equal values in child and parent
						// rows. With parentId "DocEntry", a child row with DocEntry 5 goes only
						// under the parent row with DocEntry 5.
						if(string.IsNullOrEmpty(parentId) || ((IDictionary<string,object>)result.Table)[parentId].ToString() == parentDict[parentId].ToString())
							graph.Add(result.Table);
					}
					else if(result.Table is List<object>)
						graph.AddRange(((List<object>)result.Table).Where(x => string.IsNullOrEmpty(parentId) ? true : ((IDictionary<string,object>)x)[parentId].ToString() == parentDict[parentId].ToString()).Cast<ExpandoObject>());
				}
			}

			// iterate through definition, for sub-objects, recurse
			IDictionary<string,object> def = definition;
			foreach(var key in def.Keys) {
				foreach(ExpandoObject child in graph) {
					if(def[key] != null && def[key] is ExpandoObject) {
						IDictionary<string,object> childDict = child;
						// A row that already has a property with this key keeps it, and no child
						// list is built for it.
						if(!childDict.ContainsKey(key)) {
							childDict.Add(key, new List<ExpandoObject>());
							// The row becomes the parent and the key selects the dataset, so each
							// row gets its own filtered child list.
							childDict[key] = GetChildren((ExpandoObject)def[key], datasets, (List<ExpandoObject>)childDict[key], child, key);
						}
					}
				}
			}
			return graph;
		}
	}
}
