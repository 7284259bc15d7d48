/*
 * Xml web control that fills its DocumentContent from a B1 data request on page load, and can
 * attach the results of extra queries to it. OnLoad takes the request URI from the URI property,
 * or else from the b1datauri query-string parameter that B1LinkButton and B1ImageButton append. It
 * then sets XSLT arguments, parses QueryListDefinition into QueryDef entries and calls Populate.
 * Populate fetches the main payload through the session's unit of work and checks user profile
 * security. For each parsed query it fetches more data keyed by the payload's first DocEntry and
 * CardCode, nesting the results under a RelatedInformation element.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml;
using System.Xml.XPath;
using System.Web.UI.WebControls;
using System.Web.UI;
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UOW;
using System.Collections;
using System.Xml.Linq;
using System.Linq;

namespace B1ClientEnabler.Core.UI
{
    public class B1Xml : System.Web.UI.WebControls.Xml
    {
        /// <summary>
        /// Set by GetUOW, and reused by Populate for the main request and every extra query.
        /// </summary>
        private ClientUOW uow;

        #region XsltparamInterface

        /// <summary>
        /// Passed with UserProfileXsltParameter to PopulateXsltVariablesWithParameters, which runs
        /// only when XsltVariables and TransformSource are both non-empty.
        /// </summary>
        public string AuthenticationXsltParameter
        {
            get { return authenticationXsltParameter; }
            set { authenticationXsltParameter = value; }
        }

        public string UserProfileXsltParameter
        {
            get { return userProfileXsltParameter; }
            set { userProfileXsltParameter = value; }
        }



        private Hashtable ParamList
        {
            get
            {
                Hashtable objResult = (Hashtable)ViewState["ParamList"];
                if (objResult == null)
                {
                    objResult = new Hashtable();
                    return objResult;
                }
                else
                {
                    return (Hashtable)ViewState["ParamList"];
                }
            }
            set { ViewState["ParamList"] = value; }
        }
        #endregion

        private string xPath = string.Empty;
        private string dataSourceID = string.Empty;
        private string uri = string.Empty;
        private bool useB1Cache;
        private string portal;
        private string xsltVariables = string.Empty;
        private string userProfileXpathParameter = string.Empty;
        private string userSecurityTestXPath = string.Empty;
        private string dataSecurityTestXPath = string.Empty;
        private string userProfileXsltParameter = string.Empty;
        private string authenticationXsltParameter = string.Empty;
        private string queryList = string.Empty;
        private bool overrideQueryLimit = false;

        /// <summary>
        /// Filled by ParseQueries during OnLoad. An empty list skips the extra queries in Populate.
        /// </summary>
        private List<QueryDef> queries = new List<QueryDef>();

        /// <summary>
        /// Passed to PopulateUriWithParameters for the main URI and for every query URI.
        /// </summary>
        public string UserProfileXpathParameter
        {
            get { return userProfileXpathParameter; }
            set { userProfileXpathParameter = value; }
        }

        /// <summary>
        /// Handed with DataSecurityTestXPath to TestUserProfileSecurity once the main payload has
        /// loaded with status OK.
        /// </summary>
        public string UserSecurityTestXPath
        {
            get { return userSecurityTestXPath; }
            set { userSecurityTestXPath = value; }
        }
        public string DataSecurityTestXPath
        {
            get { return dataSecurityTestXPath; }
            set { dataSecurityTestXPath = value; }
        }
        

        /// <summary>
        /// Only its length is checked in this class. A non-empty value together with a non-empty
        /// TransformSource triggers AddXsltVariables.
        /// </summary>
        public string XsltVariables
        {
            get { return xsltVariables; }
            set { xsltVariables = value; }
        }


        /// <summary>
        /// Applies to the main request and to every extra query.
        /// </summary>
        public bool UseB1Cache
        {
            get { return useB1Cache; }
            set { useB1Cache = value; }
        }

       

        /// <summary>
        /// Takes precedence over the b1datauri query-string parameter, which OnLoad reads only when
        /// this is empty.
        /// </summary>
        public string URI
        {
            get { return uri; }
            set { uri = value; }
        }
        /// <summary>
        /// Gets or sets the query defenintion list in the format
        /// <code>querycategory=...&amp;queryname=...&amp;queryparameters=...&amp;parentnode=...~querycategory=...</code>
        /// </summary>
        /// <value>The query list.</value>
        public string QueryListDefinition
        {
            get { return queryList; }
            set { queryList = value; }
        }

        /// <summary>
        /// When false, ParseQueries keeps at most four queries.
        /// </summary>
        public bool OverrideQueryLimit
        {
            get { return overrideQueryLimit; }
            set { overrideQueryLimit = value; }
        }

        /// <summary>
        /// Called when [load].
        /// </summary>
        /// <param name="e">The <see cref="T:System.EventArgs"/> object that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            // The query string is consulted only when no URI was set on the control. QueryString
            // values arrive already URL-decoded by ASP.NET.
            if (uri.Length == 0)
            {
                string uriInUrl = Page.Request.QueryString["b1datauri"];
                if (uriInUrl != null)
                {
                    uri = uriInUrl;
                }
 
            }
    
            if (xsltVariables.Length > 0 && TransformSource.Length > 0)
            {
                AddXsltVariables();
            }
            if (queryList.Length > 0) {
                ParseQueries();
            }

            
            // With neither source set, loading stops here with an Exception before any data
            // request is made.
            if (uri.Length == 0 )
            {
                throw new Exception("Must have valid URI");
            }
            // Populate runs before base.OnLoad, so Load event handlers already see the filled
            // DocumentContent.
            Populate();
            base.OnLoad(e);
        }
        /// <summary>
        /// Throws B1ClientEnablerException with the error XML when the main request's status is not
        /// OK. Extra queries whose status is not OK are left out of the result without an error.
        /// </summary>
        public void Populate()
        {
            
                string populatedUri = uri;
                #region Populate Uri with security information and filter parameters
                // The main URI and each query URI both go through PopulateUriWithParameters with
                // the same user profile parameter.
                populatedUri= B1DataUtility.PopulateUriWithParameters(uri, userProfileXpathParameter, string.Empty, true);  
                #endregion

                // Throws if B1ClientRegistry has no UOW manager.
                uow = GetUOW();

                B1Data data = uow.GetB1Data(populatedUri, useB1Cache);
                if (data.Status == B1Status.OK)
                {
                    // DocumentContent is assigned only after this test, so if the test throws, the
                    // control keeps its earlier content.
                    B1DataUtility.TestUserProfileSecurity(data, UserSecurityTestXPath, DataSecurityTestXPath);
                    this.DocumentContent = data.PayloadXML;
                    if (queries.Count > 0)
                    {
                        // Only the first DocEntry element anywhere in the payload is used. When
                        // there is none, the parameter becomes 0 below.
                        XmlNodeList parentList = data.Payload.GetElementsByTagName("DocEntry");
                        var paramParentEntry = string.Empty;
                        if (parentList != null && parentList.Count > 0)
                        {
                            paramParentEntry = parentList[0].InnerText; 
                        }
                        XmlNodeList cardcodeList  = data.Payload.GetElementsByTagName("CardCode");
                        var paramCardCode = string.Empty;
                        if (cardcodeList != null && cardcodeList.Count > 0)
                        {
                            // CardCode text is HTML-decoded here and percent-encoded when
                            // appended, so a code whose text reads A&amp;B is sent as A%26B.
                            paramCardCode = HttpUtility.HtmlDecode(cardcodeList[0].InnerText);
                        }
                        
                        var nodeTree = new Dictionary<string, string>();
                        foreach (QueryDef q in queries)
                        {
                            string addUri = B1DataUtility.PopulateUriWithParameters(q.QueryPath, userProfileXpathParameter, string.Empty, true);
                            if(string.IsNullOrEmpty(paramParentEntry))
                            {
                                paramParentEntry = "0";
                            }
                            // QueryPath ends in ? or &, so these parameters continue its query
                            // string. For QueryDef Sales, Open with parameters a,b, the path is
                            // /query/Sales/Open.aspx?[@a]&[@b]& before PopulateUriWithParameters.
                            // For DocEntry 12 and CardCode C1, this line then adds
                            // DocEntry=12&CardCode=C1&format=dataset.
                            addUri += "DocEntry=" + paramParentEntry + "&CardCode=" + Uri.EscapeDataString(paramCardCode) + "&format=dataset";
                            var linkData = uow.GetB1Data(addUri, useB1Cache);
                            if (linkData.Status == B1Status.OK)
                            {
                               // Only the inner XML of the reply's first child node is kept.
                               // Dictionary.Add would throw on a repeated ParentNode, which
                               // ParseQueries rules out by requiring distinct parents.
                               nodeTree.Add(q.ParentNode, linkData.Payload.ChildNodes[0].InnerXml);
                            }
                        }
                        if (nodeTree.Keys.Count > 0)
                        {
                            // The extra data is merged by reparsing the text, giving Root, then
                            // RelatedInformation, then one element per ParentNode holding that
                            // query's XML. A ParentNode that is not a valid XML element name, or a
                            // reply that is not a well-formed fragment, makes XElement.Parse
                            // throw. doc.ToString omits any XML declaration the original had.
                            XDocument doc = XDocument.Parse(this.DocumentContent);
                            doc.Root.Add(new XElement("RelatedInformation",
                                         from x in nodeTree
                                            select XElement.Parse(string.Format("<{0}>{1}</{0}>", x.Key, x.Value))));
                            this.DocumentContent = doc.ToString();
                        }
                    }



                }
                else
                {
                    throw new B1ClientEnablerException(data.ErrorXML);
                }
            
        }

        /// <summary>
        /// Replaces TransformArgumentList as a whole, so any arguments set on it earlier are
        /// dropped.
        /// </summary>
        private void AddXsltVariables()
        {
            
            TransformArgumentList = B1DataUtility.PopulateXsltVariablesWithParameters(userProfileXsltParameter, string.Empty, authenticationXsltParameter);
        }


        /// <summary>
        /// Retrieves the current Session-based UOW from the UOW manager held by B1ClientRegistry.
        /// </summary>
        public ClientUOW GetUOW()
        {
            // Asks the manager for the current unit of work with true as argument, and also stores
            // it in uow. Throws B1ClientEnablerException if B1ClientRegistry.UOWManager is null.
            if (B1ClientRegistry.UOWManager != null)
            {
               uow = B1ClientRegistry.UOWManager.GetCurrentUOW(true);
            }
            else
            {
                throw new B1ClientEnablerException("Required UOW Manager has not been set in B1ClientRegistery.");
            }
            return uow;
        }
        /// <summary>
        /// Session settings under B1ENABLERSETTINGS win over the configuration. When they are used,
        /// the domain is null, and a dictionary missing HOST, USERNAME or PASSWORD throws
        /// KeyNotFoundException.
        /// </summary>
        protected virtual EnablerSettings RetrieveEnablerSettings()
        {
            Dictionary<string, string> hs = (Dictionary<string, string>)Page.Session["B1ENABLERSETTINGS"];
            if (hs != null)
            {
                string host = hs["HOST"];
                string login = hs["USERNAME"];
                string password = hs["PASSWORD"];
                return new EnablerSettings(host, null, login, password);
            }
            else
            {
                B1ClientEnablerConfiguration config = B1ClientEnablerConfiguration.GetB1ClientEnablerConfig();
                return new EnablerSettings(config.EnablerHost, config.EnablerDomain, config.EnablerUserName, config.EnablerPassword);
            }
        }
        public string Portal
        {
            get { return portal; }
            set { portal = value; }
        }

        /// <summary>
        /// Returns the inner text of the first node matching xPath, or an empty string when nothing
        /// matches.
        /// </summary>
        public string GetXPathValueFromPayload(string xPath)
        {
            XmlNode dataNode = GetXPathNodeFromPayload(xPath);
            if (dataNode != null)
            {
                return dataNode.InnerText;
            }
            return string.Empty;
        }


        /// <summary>
        /// Reloads DocumentContent on every call, so it needs Populate to have filled it, and it
        /// reflects any later changes. An empty or malformed document makes LoadXml throw
        /// XmlException.
        /// </summary>
        public XmlNode GetXPathNodeFromPayload(string xPath)
        {
            XmlDocument dataDocument = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the payload are not
            // fetched.
            dataDocument.XmlResolver = null;
            dataDocument.LoadXml(this.DocumentContent);

            // now create namespace manager
            XmlNamespaceManager manager = new XmlNamespaceManager(dataDocument.NameTable);
            // Registers the b1Reply, b1Link and xs prefixes so callers' XPath expressions can use
            // them. Any other prefix makes SelectSingleNode throw XPathException.
            manager.AddNamespace("b1Reply", B1ServerEnabler.Utils.WireNamespaces.B1Reply);
            manager.AddNamespace("b1Link", B1ServerEnabler.Utils.WireNamespaces.B1Link);
            manager.AddNamespace("xs", "http://www.w3.org/2001/XMLSchema");
            manager.PushScope();

            return dataDocument.SelectSingleNode(xPath, manager);
        }

        /// <summary>
        /// Splits QueryListDefinition on ~ into items, and each item on &amp; into key=value pairs.
        /// An item with both a query name and a parent node becomes a QueryDef. An item without
        /// them is skipped, but its parent still counts in the uniqueness check below.
        /// </summary>
        private void ParseQueries()
        {
            if (!string.IsNullOrEmpty(QueryListDefinition))
            {
                int iCount = 0;
                var queryGroup = QueryListDefinition.Split('~');
                var uniqueNodeParent = new HashSet<string>();
                foreach (var queryItem in queryGroup)
                {
                    // iCount counts accepted queries and is checked before each item. Once items 0
                    // to 3 are accepted, giving four queries, the fifth item stops the loop, and
                    // later items are not parsed at all.
                    if (!overrideQueryLimit && iCount > 3)
                    {
                        break;
                    }
                    var queryData = new System.Collections.Specialized.NameValueCollection();
                    foreach (var kvp in queryItem.Split('&'))
                    {
                        // Each &-separated part needs an =, because IndexOf returns -1 otherwise
                        // and Substring(0, -1) throws ArgumentOutOfRangeException. This includes
                        // the empty item produced by a trailing ~. Only the first = splits, so a
                        // value may itself contain =.
                        var splitKvp = kvp.IndexOf('=');
                        var key = kvp.Substring(0, splitKvp).Trim().ToLower();
                        var val = kvp.Substring(splitKvp + 1).Trim();
                        // Keys are trimmed and lowercased, while values are only trimmed. A
                        // repeated key is returned by NameValueCollection as a comma-joined value.
                        queryData.Add(key, val);
                    }

                    

                    string queryCategory = queryData["querycategory"];
                    string queryName = queryData["queryname"];
                    // A missing queryparameters becomes an empty string, which gives a QueryPath
                    // ending in a bare ?.
                    string queryParameters = (queryData["queryparameters"]==null?string.Empty:queryData["queryparameters"]);
                    string parentName = queryData["parentnode"];
                    uniqueNodeParent.Add(parentName);
                    if (!string.IsNullOrEmpty(queryName) && !string.IsNullOrEmpty(parentName))
                    {
                        queries.Add(new QueryDef(queryCategory, queryName, queryParameters, parentName));
                        iCount++;
                    }
                }

                // Throws when two accepted queries share a ParentNode. It also throws when a
                // skipped item adds a parent value not otherwise counted.
                if (uniqueNodeParent.Count != queries.Count)
                {
                    throw new B1ClientEnablerException("Each additional query defined needs to have a unique Parent node");
                }
            }
        }

     
    }
}
