/*
 * Returns stored procedure and view definitions from the current company database as XML wrapped
 * in <Objects>. The optional parameters objecttype ("V" or "SP") and ObjectNameSubstring narrow
 * what is returned; without them both kinds come back. Each kind runs its own query, chosen for
 * HANA or not, on a query runner picked by the same flag. The ObjectRunner behind each query is
 * created and disposed per query. Each result row becomes an <object> whose Definition is wrapped
 * in CDATA.
 */
using System;
using System.Configuration;
using System.Xml;
using B1ServerEnabler.Objects;
using B1ServerEnabler.Utils;

namespace B1ServerEnabler.Processor
{
    /// <summary>
    /// Retrieves stored procedure and view definitions from a B1 company Database
    /// </summary>
    internal class RetrieveSPandViewRequest : B1Request
    {
        public const string RETRIEVE_SP_VIEW_XML_TEMPLATE = "<Objects>[objects]</Objects>";

        public override string ProcessRequest()
        {
            // Every HTTP method is handled as a POST.
            return ProcessRequest_Post();
        }  

        private string ProcessRequest_Post()
        {
            string objectXML = string.Empty;
            string MetaDataScriptsFolderPath = ConfigurationManager.AppSettings["MetadataScriptsFolderPath"].ToString();            
            string fileType = string.Empty;
            // When objecttype is missing, the else branch returns both kinds. The value is matched
            // case-sensitively, so anything but "V" or "SP" yields an empty <Objects></Objects>.
            if (this.Parameters.Count>0 && this.Parameters["objecttype"] != null)
            {
                fileType = this.Parameters["objecttype"];
                string ObjectNameSubstring = string.Empty;
                if(this.Parameters["ObjectNameSubstring"] != null)
                {
                    ObjectNameSubstring = this.Parameters["ObjectNameSubstring"];
                }
                if (fileType.Equals("V"))
                {
                    objectXML += RetrieveView(ObjectNameSubstring);
                }
                if (fileType.Equals("SP"))
                {
                    objectXML += RetrieveSP(ObjectNameSubstring);
                }
            }
            else
            {
                //Get Stored Procedures
                objectXML += RetrieveSP();

                //Get Views
                objectXML += RetrieveView();
            }            
            // Plain text substitution places the concatenated objects; with no rows the result is
            // <Objects></Objects>.
            return RETRIEVE_SP_VIEW_XML_TEMPLATE.Replace("[objects]", objectXML);
        }

        private string RetrieveSP(string ObjectNameSubstring = "")
        {
            return RetrieveObject(Utils.QueryName.Retrieve_SP_Script, ObjectNameSubstring);
        }
        private string RetrieveView(string ObjectNameSubstring = "")
        {
            return RetrieveObject(Utils.QueryName.Retrieve_V_Script, ObjectNameSubstring);
        }
        private string RetrieveObject(QueryName queryName, string ObjectNameSubstring = "")
        {
            string xmlObject = string.Empty;
            ObjectRunner or = Runner.GetObjectRunner(Language);
            string objectQuery = Queries.getQuery(queryName, or.CCI.IsHana);
            // Single quotes in the substring are doubled before it replaces the
            // @ObjectNameSubstring placeholder, e.g. a'b becomes a''b.
            objectQuery = objectQuery.Replace("@ObjectNameSubstring", ObjectNameSubstring == null ? null : ObjectNameSubstring.Replace("'", "''"));
            if (or.CCI.IsHana)
            {
                // HANA queries also take the company name in place of @CompanyDb.
                objectQuery = objectQuery.Replace("@CompanyDb", or.CCI.Name);
            }

            try
            {
                // Query or XML errors are returned as <error>message</error> text instead of
                // thrown. The finally block disposes the runner in every case.
                string retVal = GetQueryRunner(or).ExecuteSqlQueryAsDatasetXML(objectQuery, null);
                if (!string.IsNullOrEmpty(retVal))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(retVal);
                    XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
                    ns.AddNamespace("b1Reply", B1ServerEnabler.Utils.WireNamespaces.B1Reply);

                    // For each row, the Definition text is rewrapped as CDATA so that characters
                    // such as < and & appear unescaped. The row's child XML is then wrapped in
                    // <object> and appended.
                    foreach (XmlNode node in doc.SelectNodes("//Table", ns))
                    {
                        XmlNode definitionNode = node.SelectSingleNode("Definition");
                        XmlCDataSection definitionData = doc.CreateCDataSection(definitionNode.InnerText);
                        definitionNode.InnerText = string.Empty;
                        definitionNode.AppendChild(definitionData);
                        xmlObject += "<object>" + node.InnerXml + "</object>";
                    }
                }
            }
            catch(Exception ex)
            {
                return "<error>" + ex.Message + "</error>";
            }
            finally
            {
                ((IDisposable)or).Dispose();
            }
           

            return xmlObject;

        }
        /// <summary>
        /// A new runner is built on each call: HanaQueryRunner when the company is HANA,
        /// QueryRunner otherwise, both bound to the company info and Language.
        /// </summary>
        public IQueryRunner GetQueryRunner(ObjectRunner or)
        {

            IQueryRunner qrun;
            if (or.CCI.IsHana)
            {

                qrun = new HanaQueryRunner(or.CCI, Language);
            }
            else
            {
                qrun = new QueryRunner(or.CCI, Language);
            }
            return qrun;
        }
       
        
    }
}
