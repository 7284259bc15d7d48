using System;
using System.Configuration;
using System.Data;
using System.Xml;
using System.Xml.XPath;
using System.Net;
using System.IO;
using System.Text;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using B1ClientEnabler.Core.UOW;
using B1ClientEnabler.Core.Data;

namespace B1ClientEnabler.Core.UI {
	/// <summary>
	/// B1DataSource is a specialized XmlDataSource that can encapsulate a URI and a Web Stream and an XPath into the Bind property.
	/// <remarks>
    /// <para>The class needs to perform a special binding to child controls,
	/// including ensuring all registered child controls are data-bound properly.</para></remarks>
	/// </summary>
	public class B1DataSource : XmlDataSource {
		/// <summary>
		/// The name of the HTTP URL variable to parse for a value.
		/// </summary>
		public const string URI_VARIABLE = "b1datauri";
		/// <summary>
		/// The relative location of the editLink data.
		/// </summary>
		public const string EDIT_XPATH = "/@b1Link:editLink";
		/// <summary>
		/// The relative location of the displayLink.
		/// </summary>
		public const string DISPLAY_XPATH = "/@b1Link:displayLink";
		/// <summary>
		/// The relative location of the CodeSet.
		/// </summary>
		public const string CODESET_XPATH = "/@b1Link:codeSet";
		/// <summary>
		/// The relative location of the Choices link.
		/// </summary>
		public const string CHOICES_XPATH = "/@b1Link:choices";
		/// <summary>
		/// The key for the session.
		/// </summary>
		public const string PAGE_SESSION_KEY = "PAGESESSIONDATA";

		/// <summary>
		/// Constructor for the datasource.
		/// </summary>
		public B1DataSource() {}


		private ClientUOW uow = null;
		
		private string uri          = string.Empty;
		private string sessionParameters = string.Empty;
		private bool readFromURL    = true;
		private string dataVar      = string.Empty;
		private bool useB1Cache     = false;
		private string userProfileXpathParameter = String.Empty;
		private string userSecurityTestXPath = String.Empty;
		private string dataSecurityTestXPath = String.Empty;
		private int cacheDurationInSeconds = 0;
		private B1Data b1Data;
		private string portal;
		

        /// <summary>
        /// Register a particular control (with a unique Xpath) with the datasource.
        /// </summary>
        /// <param name="thisControl">
        /// A control that implements the IB1WebControl interface.
        /// </param>
		public void RegisterControl(IB1WebControl thisControl) {
			// The getter hands back a new, unsaved Hashtable when ViewState has none. So the table
			// is taken once, changed, and assigned back at the end; changes made straight on the
			// property would be lost.
			Hashtable thisRegControls = registeredControls;
			// Controls are grouped by XPath plus type name. The position of a UniqueID in its
			// group is the row that GetRow returns.
			IList matchedControls = (IList) thisRegControls[thisControl.XPath+thisControl.GetType().ToString()];
			if (matchedControls == null) {
				thisRegControls[thisControl.XPath+thisControl.GetType().ToString()] = new ArrayList();
				matchedControls = (IList) thisRegControls[thisControl.XPath+thisControl.GetType().ToString()];
			}
			// Skipping duplicates keeps a control's row stable when it registers again on each
			// request.
			if (!matchedControls.Contains(thisControl.UniqueID)) {
				matchedControls.Add(thisControl.UniqueID);
			}
			registeredControls = thisRegControls;
		}

        /// <summary>
        /// Return the row associated with the registered control during the call to DataBindChildControls.
        /// </summary>
        /// <param name="thisControl">
        /// A control that implements the IB1WebControl interface.
        /// </param>
        /// <returns></returns>
		public int GetRow(IB1WebControl thisControl) {
			IList matchedControls = (IList) registeredControls[thisControl.XPath+thisControl.GetType().ToString()];
			if (matchedControls != null) {
				// Returns -1 if the group exists but this control never registered in it.
				return matchedControls.IndexOf(thisControl.UniqueID);
			} else {
				throw new Exception("No matching Xpath found for control to bind.");
			}
		}

        /// <summary>
        /// Hint to the datasource that it should use the cache managed by the B1ClientEnabler library if there
        /// is one.
        /// </summary>
		public bool UseB1Cache {
			get {
				return useB1Cache;
			}
			set {
				useB1Cache = value;
			}
		}

        /// <summary>
        /// This property can be used to specifically override the default cache duration from the default duration
        /// setting in the configuration file.
        /// </summary>
		public int CacheDurationInSeconds {
			get {
				return cacheDurationInSeconds;
			}
			set {
				cacheDurationInSeconds = value;
			}
		}
		

        /// <summary>
        /// Get or set a flag to read parameters from the querystring of the URL for input to the datasource.  
        /// Defaults to True.  Setting this to "False" will disable the auto-discovery.
        /// </summary>
		public bool ReadFromURL {
			get {
				return readFromURL;
			}
			set {
				readFromURL = value;
			}
		}
		
        /// <summary>
        /// Page variables stored in the session that need to be passed into the RSFeed.  All of these parameters will
        /// be attached to the end of the URL as a parameter=value pair.
        /// </summary>
		public string SessionParameters {
			get {
				return sessionParameters;
			}
			set {
				sessionParameters = value;
			}
		}
		
        /// <summary>
        /// Return the hashtable of registered child controls.
        /// </summary>
		private Hashtable registeredControls {
			get {
				// The fallback table is not stored here; see RegisterControl.
				Hashtable regControls = (Hashtable) ViewState["RegControls"];
				if (regControls != null) {
					return regControls;
				} else {
					return new Hashtable();
				}
			}
			set {
				ViewState["RegControls"] = value;
			}
		}
		
        /// <summary>
        /// Return the hashtable of page parameters to send to the enabler.
        /// </summary>
		private Hashtable ParamList {
			get {
				Hashtable paramList = (Hashtable) ViewState["ParamList"];
				if (paramList != null) {
					return paramList;
				} else {
					return new Hashtable();
				}
			}
			set {
				ViewState["ParamList"] = value;
			}
		}

        /// <summary>
        /// Parameter name of the XPath to use to find the profile ID in the XML document.  Necessary if
        /// using B1ProfileExistenceValidator.
        /// </summary>
		public string UserProfileXpathParameter {
			get {
				return userProfileXpathParameter;
			}
			set {
				userProfileXpathParameter = value;
			}
		}

        /// <summary>
        /// The uri that is the source of the data for the datasource control.
        /// </summary>
		public string URI {
			get {
				return uri;
			}
			set {
				uri = value;
			}
		}

        /// <summary>
        /// A B1Data object that contains the most recent data to be bound.  Returns null if data has not 
        /// been queried yet.
        /// </summary>
		public B1Data B1Data {
			get { return b1Data; }
			set { b1Data = value; }
		}

        /// <summary>
        /// Portal associated with the call.
        /// </summary>
		public string Portal {
			get { return portal; }
			set { portal = value; }
		}

        /// <summary>
        /// Unique ID of the XML stored into memory for subsequent display.
        /// </summary>
		public string DataGUID {
			get {
				// Each read without a stored value yields a fresh GUID. Callers therefore read it
				// once into a local and write that back, as OnDataBinding and the Data getter do,
				// to pin one ID for the page.
				string dataGUID = GetValueFromPageViewState("DataGUID");
				return dataGUID.Length > 0 ? 
					dataGUID : Guid.NewGuid().ToString();
			}
			set {
				SetValueIntoPageViewState("DataGUID", value);
			}
		}

        /// <summary>
        /// XPath to test if user has a particular profile.
        /// </summary>
		public string UserSecurityTestXPath {
			get {
				return userSecurityTestXPath;
			}
			set {
				userSecurityTestXPath = value;
			}
		}

        /// <summary>
        /// XPath to test if user has a particular data security set.
        /// </summary>
		public string DataSecurityTestXPath {
			get {
				return dataSecurityTestXPath;
			}
			set {
				dataSecurityTestXPath = value;
			}
		}

        /// <summary>
        /// Override the DataBind method to refresh layout from the remote source if necessary.
        /// </summary>
		public override void DataBind() {

			//check the URL for any data request...
			string dataRequest = this.Page == null ? null : this.Page.Request.QueryString[B1DataSource.URI_VARIABLE];
			// A b1datauri query value replaces the configured URI only while ReadFromURL is true,
			// and it arrives URL-encoded.
			if (dataRequest != null && readFromURL) {
				uri = HttpUtility.UrlDecode(dataRequest);
			}
			// Call the new data methods only if URI's are present...
			if (uri.Length > 0) {
				// Setting Data fills dataVar, so OnDataBinding will not fetch the same URI again.
				this.Data = RetreiveXMLDataFromServer();
			}
			base.DataBind();
		}

        /// <summary>
        /// Called when the control enters its DataBinding stage.  Sets the XML into a pagestate or into the
        /// application-level cache.
        /// </summary>
        /// <param name="e">
        /// System.EventArgs that represents the System.EventArgs object passed 
        /// to a System.Web.UI.Controls.OnDataBinding(System.EventArgs) method.
        /// </param>
		protected override void OnDataBinding(EventArgs e) {

			// Keyed by ID and UniqueID so several datasources can keep their XML in the one shared
			// page state.
			string dataKey = ID+"_"+UniqueID+"_data";
			string dataGuidKey = DataGUID;

			// Call the new data methods only if URI's are present...
			if (dataVar.Length == 0) {
				dataVar = RetreiveXMLDataFromServer();
			}

            //Don't cache this specific datasource.  We will let the enabler DLL
            //manage caching the data so we can store the data in memory.
			if (!useB1Cache) {
				B1PageState pageState = null;
				// The session holds a single B1PageState. One with a different PageStateID belongs
				// to another page GUID and is replaced below, dropping everything it held.
				if (this.Page.Session[PAGE_SESSION_KEY] != null) {
					pageState = (B1PageState) this.Page.Session[PAGE_SESSION_KEY];
					if (pageState.PageStateID == dataGuidKey) {
						if (pageState.Objects.Contains(dataKey)) {
							pageState.Objects.Remove(dataKey);
						}
						pageState.Objects.Add(dataKey, dataVar);
						this.Page.Session.Add(PAGE_SESSION_KEY, pageState);
					} else {
						pageState = null;
					}
				}

				if (pageState == null) {
					pageState = new B1PageState();
					pageState.PageStateID = dataGuidKey;
					pageState.Objects.Add(dataKey, dataVar);
					this.Page.Session.Add(PAGE_SESSION_KEY, pageState);
				}
			}
			DataGUID = dataGuidKey;
			base.OnDataBinding(e);
		}

        /// <summary>
        /// Get the currently cached data, or a data blob directly.
        /// </summary>
		public override string Data {
			get {
                //Get the XML from the session instead of from memory if pageState is available.
				if (dataVar.Length == 0) {
					string dataKey = ID + "_" + UniqueID + "_data";
					string dataGuidKey = DataGUID;
					B1PageState pageState = null;
					if (this.Page.Session[PAGE_SESSION_KEY] != null) {
						pageState = (B1PageState) this.Page.Session[PAGE_SESSION_KEY];
						if (pageState.PageStateID == dataGuidKey) {
							dataVar = pageState.Objects[dataKey].ToString();
						}
					}

					DataGUID = dataGuidKey;
					base.Data = dataVar;
				}
				return base.Data;
			}
			set {
                //set data directly
				dataVar = value;
				base.Data = value;
			}
		}

        /// <summary>
        /// Return a value from the current pageView state, or an empty string if the key is not found.
        /// </summary>
        /// <param name="viewStateKey">
        /// Key into the viewState that uniquely identifies the object to return.
        /// </param>
        /// <returns></returns>
		private string GetValueFromPageViewState(string viewStateKey) {
			string objVal  = string.Empty;
			// The GUID lives in the Page's own protected ViewState, reached by reflection. Every
			// B1DataSource on the page therefore shares one "DataGUID" entry and so one
			// B1PageState in session. Page must be set.
			System.Reflection.PropertyInfo propInfo  =  typeof(System.Web.UI.Control).GetProperty
				("ViewState", 
				System.Reflection.BindingFlags.GetProperty | 
				System.Reflection.BindingFlags.Instance | 
				System.Reflection.BindingFlags.NonPublic);
			StateBag viewState = (StateBag) propInfo.GetValue(this.Page, null);
			if (viewState[viewStateKey] != null) {
				objVal = viewState[viewStateKey].ToString();
			}
			return objVal;
		}
		
        /// <summary>
        /// Store a value into the page viewState to a key.
        /// </summary>
        /// <param name="viewStateKey">
        /// A unique key to create an object lookup.
        /// </param>
        /// <param name="viewStateValue">
        /// The data object to convert into a string form for serialization.
        /// </param>
		private void SetValueIntoPageViewState(string viewStateKey, string viewStateValue) {
			System.Reflection.PropertyInfo propInfo  =  typeof(System.Web.UI.Control).GetProperty
				("ViewState", 
				System.Reflection.BindingFlags.GetProperty | 
				System.Reflection.BindingFlags.Instance | 
				System.Reflection.BindingFlags.NonPublic);
			StateBag viewState = (StateBag) propInfo.GetValue(this.Page, null);
			viewState[viewStateKey] = viewStateValue;
		}
		
        /// <summary>
        /// Retreive an XML from the server via a query string.
        /// </summary>
        /// <returns></returns>
		private string RetreiveXMLDataFromServer() {
			B1Data r;
			string uriRS = B1ClientEnabler.Core.Data.B1DataUtility.PopulateUriWithParameters(
				uri, userProfileXpathParameter, sessionParameters, true);
			uow = GetUOW();

			// A duration of zero or less uses the overload without a duration.
			if (CacheDurationInSeconds > 0)
				r = uow.GetB1Data(uriRS, useB1Cache, CacheDurationInSeconds);
			else
				r = uow.GetB1Data(uriRS, useB1Cache);

			if (r.Status == B1Status.OK) {
                				
				// The security test runs before the result is kept in b1Data or returned.
				B1DataUtility.TestUserProfileSecurity(r, UserSecurityTestXPath, DataSecurityTestXPath);

				b1Data = r; // Store the most recent B1Data into memory.

				return r.PayloadXML;

			} else if (r.Status == B1Status.NOT_LICENSED) {

				// Unlicensed responses report the payload XML; every other non-OK status reports
				// ErrorXML.
				throw new B1ClientEnablerException("NOT_LICENSED status detected with XML : " + r.PayloadXML );

			} else {

				throw new B1ClientEnablerException(r.ErrorXML);

			}
		}

        /// <summary>
        /// Return an ADO.NET DataTable from the main node underneath the XPath.
        /// </summary>
        /// <returns></returns>
		public DataTable ReturnDataSet() {
			DataSet myDataSet = new DataSet();
			XmlTextReader reader = new XmlTextReader(new StringReader(this.Data));
			// A null resolver stops the reader from fetching external DTDs or entities.
			reader.XmlResolver = null;
			myDataSet.ReadXml(reader);
			// Only the first table inferred from the XML is returned.
			return myDataSet.Tables[0];
		}

        /// <summary>
        /// Update the data in the remote datasource.
        /// </summary>
        /// <param name="updateURI">
        /// The target URI for update.
        /// </param>
        /// <returns></returns>
		public B1Data Update(string updateURI) {
			string strResponse = String.Empty;
			string strRequest = Data;
			System.Net.HttpWebRequest request =  (HttpWebRequest) HttpWebRequest.Create(updateURI);
			// uow is assigned by GetUOW or by a fetch, so one of them must have run first.
			// Credentials are attached only for a non-empty user name, with the domain only when
			// one is set.
			if (uow.UserName != null && ! uow.UserName.Equals(String.Empty)) {
				if (uow.Domain != null && ! uow.Domain.Equals(String.Empty)) {
					request.Credentials = new NetworkCredential(uow.UserName, uow.Password, uow.Domain);
				} else {
					request.Credentials = new NetworkCredential(uow.UserName, uow.Password);
				}
			}

			// **IMPORTANT** Specify the method type, content type, and content length
			request.Method = "POST";
			request.ContentType = "application/x-www-form-urlencoded";

			// Convert XML to bytes for the update...
			byte [] requestBits = Encoding.UTF8.GetBytes(strRequest);
			// ContentLength counts UTF-8 bytes, not characters: "é" is one character but two
			// bytes.
			request.ContentLength = requestBits.Length;

			// Push XML into the send and close the channel
			Stream sendStream = request.GetRequestStream();
			sendStream.Write(requestBits, 0, requestBits.Length);
			sendStream.Close();

			// Create response parameter sets
			Stream respStream = ((HttpWebResponse) request.GetResponse()).GetResponseStream();
			Encoding respEncoding = Encoding.GetEncoding("utf-8");                    
			StreamReader respStreamReader = new StreamReader(respStream, respEncoding);

			// Parse the response and close the response stream
			strResponse = respStreamReader.ReadToEnd();
			respStreamReader.Close();

			// The response is wrapped in ObjectData whatever its content.
			ObjectData objData = new ObjectData();
			objData.Init(strResponse);
			return objData;
		}

        /// <summary>
        /// Update an XML node value by setting the innerXML of that node.  This is an inefficient call that will
        /// load, parse, and store the XML into the cache for each overwrite.
        /// </summary>
        /// <param name="xPath">
        /// Xpath to the XML that needs to be updated.
        /// </param>
        /// <param name="updatedValue">
        /// String that represents the InnerXML of the node
        /// </param>
        /// <param name="rowID">
        /// Row of the node to update.
        /// </param>
        /// <param name="appendData">
        /// Simple switch to append data instead of replace data.  
        /// </param>
        public void UpdateXMLNodeValue(string xPath, string updatedValue, int rowID, bool appendData)
		{
			XmlDocument dom = new XmlDocument();
			dom.XmlResolver = null;
			dom.LoadXml(Data);
			// The path is relative to the datasource's own XPath: XPath "/rows/row" and xPath
			// "name" select "/rows/row/name".
			XmlNodeList nodes = dom.SelectNodes(XPath + "/" + xPath);

			//update a node if we find one, otherwise, create one
			if (nodes != null && nodes.Count > 0) {
				if (appendData) {
					// rowID picks among the matched nodes in document order and must be below
					// nodes.Count. Appending joins with one space, so "a" then "b" gives "a b".
					XmlNode existingNode = nodes[rowID];
					existingNode.InnerText = existingNode.InnerText + " " + updatedValue;
				} else {
					nodes[rowID].InnerText = updatedValue;
				}
				
			} else {
				// With no match, a new element named xPath is added under the rowID-th base node,
				// so xPath must then be a plain element name.
				XmlNode element = dom.CreateNode("element", xPath, "");
				element.InnerText = updatedValue;
				XmlNodeList xPaths = dom.SelectNodes(XPath);
				if (xPaths != null && xPaths.Count > 0) {
					xPaths[rowID].AppendChild(element);
				} else {
					throw new B1ClientEnablerException ("No matching xpath found to select. Could not add field" + xPath + " to XML.");
				}
			}
			// Writing through Data keeps dataVar and the base XML in step for later reads.
			Data = dom.OuterXml;

		}
		
        /// <summary>
        /// Update an XML node value by setting the innerXML of that node.  Overwrites current data.  This is an inefficient call that will
        /// load, parse, and store the XML into the cache for each overwrite.
        /// </summary>
        /// <param name="xPath">
        /// Xpath to the XML that needs to be updated.
        /// </param>
        /// <param name="updatedValue">
        /// String that represents the InnerXML of the node
        /// </param>
        /// <param name="rowID">
        /// Row of the node to update.
        /// </param>
		public void UpdateXMLNodeValue(string xPath, string updatedValue, int rowID)
		{
			UpdateXMLNodeValue(xPath, updatedValue, rowID, false);
		}

        /// <summary>
        /// Read the inner text of the target node of an XML.
        /// </summary>
        /// <param name="xPath">
        /// Xpath to the XML to read
        /// </param>
        /// <param name="rowID">
        /// Numeric row position of the node to then read the innerText
        /// </param>
        /// <returns>
        /// Node's inner text.
        /// </returns>
		public string ReadXMLNodeValue(string xPath, int rowID)
		{
			string value = String.Empty;
			
			XmlDocument dom = new XmlDocument();
			dom.XmlResolver = null;
			dom.LoadXml(Data);

			XmlNamespaceManager nsMgr = new XmlNamespaceManager(dom.NameTable);
			// Registering the prefix lets b1Link attribute paths such as CHOICES_XPATH resolve.
			nsMgr.AddNamespace("b1Link", B1ServerEnabler.Utils.WireNamespaces.B1Link);
			XmlNodeList nodes = dom.SelectNodes(XPath + "/" + xPath, nsMgr);
			//hard coded for query only -- since this is readonly
			//the chance of running into duplicates of this xpath are rare

			if (nodes != null && nodes[rowID] != null) {
				value = nodes[rowID].InnerText;
			}

			return value;
		}

        /// <summary>
        /// This method needs to be called to successfully call the DataBind method in each child control to the 
        /// datasource.
        /// </summary>
		public void DataBindChildControls() {
			// Controls are looked up on the page by UniqueID; any not found on this request are
			// skipped.
			foreach (DictionaryEntry newNode in registeredControls) {
				foreach (string controlUID  in (ArrayList) newNode.Value) {
					Control c = Page.FindControl(controlUID);
					if (c != null) { c.DataBind(); }
				}
			}
		}

        /// <summary>
        /// Gets the current B1ClientEnabler-based UnitOfWork.
        /// </summary>
        /// <returns></returns>
		public ClientUOW GetUOW() {
            // Throws when no UOW manager is registered. The UOW is also kept in the field for
            // Update and CacheB1Data.
            if (B1ClientRegistry.UOWManager != null)
			    uow = B1ClientRegistry.UOWManager.GetCurrentUOW(true);
            else {
                throw new B1ClientEnablerException("Required UOW Manager has not " +
                    "been set in B1ClientRegistery.");
            }
			return uow;
		}

        /// <summary>
        /// Sets the overall EnablerSettings object for the datasource.
        /// </summary>
        public void SetEnablerSettings(EnablerSettings enablerSettings) {
			GetUOW().SetEnablerSettings(enablerSettings);
		}

        /// <summary>
        /// Store the data bound to this question into the application-level cache.
        /// </summary>
		public void CacheB1Data() {
			// The URI is built the same way as in RetreiveXMLDataFromServer so the cache entry
			// matches the fetched one. This needs uow from an earlier fetch or GetUOW.
			string uriRS = B1DataUtility.PopulateUriWithParameters(
				uri, userProfileXpathParameter, sessionParameters, true);
			uow.CacheB1Data(uriRS, this.B1Data, CacheDurationInSeconds);
		}
	}
}
