using System;
using System.Xml;
using log4net;
using System.Reflection;
using System.Xml.Linq;
using B1ServerEnabler.Util;

namespace B1ServerWeb
{
    public partial class ItemPriceLookup : System.Web.UI.Page
    {
        //Represents a multi-query with the optional nodes omitted in one query, set as nil in another,
        //as well as with the nodes actually containing values in other queries
        private const string SAMPLE_MULTI_QUERY = "<MultiItemPriceLookup xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><QueryList><ItemPriceQuery><ItemCode>A00003</ItemCode><CardCode>C20000</CardCode></ItemPriceQuery><ItemPriceQuery><ItemCode>A00001</ItemCode><CardCode>C20000</CardCode><Quantity>30</Quantity><Date>2015-09-25</Date></ItemPriceQuery><ItemPriceQuery><ItemCode>A00002</ItemCode><CardCode>C20000</CardCode><Quantity xsi:nil=\"true\" /><Date xsi:nil=\"true\" /></ItemPriceQuery><ItemPriceQuery><ItemCode>A00002</ItemCode><CardCode>C20000</CardCode><Quantity>30</Quantity></ItemPriceQuery></QueryList></MultiItemPriceLookup>";

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
 
        /// <summary>
        /// Handles the Load event of the Page control.
        /// Loads the company drop down list.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                //Populate the available companies in the drop down list
                try
                {
                    LoadCompanyDropDownList();
                }
                catch (Exception ex)
                {
                    this.tbResults.Text = "Page_Load Error: " + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                    log.Error(ex);
                }
            }
        }

        /// <summary>
        /// Populates the ddlCompany drop down list with the available companies to select from.
        /// </summary>
        private void LoadCompanyDropDownList()
        {
            // The items are added once per first request, because Page_Load calls this only when
            // not posting back.
            foreach (var company in B1ServerEnabler.Config.B1EnablerConfigManager.EnablerConfig.CompanyList)
            {
                this.ddlCompany.Items.Add(new System.Web.UI.WebControls.ListItem(company.Name, company.Name));
            }
        }

        /// <summary>
        /// Handles the Click event of the btnLookupSinglePrice control.
        /// Will lookup the price from B1 given the fields needed for the query and display the resulting XML
        /// from the query.
        /// </summary>
        protected void btnLookupSinglePrice_Click(object sender, EventArgs e)
        {
            //Check if the cardCode and itemCode text fields are empty.
            string message = string.IsNullOrEmpty(this.tbCardCode.Text) ? "CardCode is a required field." + "\n" : "";
            message += string.IsNullOrEmpty(this.tbItemCode.Text) ? "ItemCode is a required field." + "\n" : "";
            //if either the cardCode or itemCode is empty display a warning message and return.
            if (!string.IsNullOrEmpty(message))
            {
                this.tbResults.Text = message;
                return;
            }

            string selectedCompany = DetermineSelectedCompany();
            // DetermineSelectedCompany supplies its own trailing slash, so no slash is placed
            // before "itemprice". The codes go in the URL path as typed, without trimming or URL
            // encoding.
            String url = string.Format("/{0}itemprice/{1}/{2}.aspx", selectedCompany, this.tbCardCode.Text, this.tbItemCode.Text);
            //If either the quantity or the date are wanted on the query string, create the needed parameters.
            string quantity = this.tbQuantity.Text.Trim();
            quantity = string.IsNullOrEmpty(quantity) ? "" : string.Format("&quantity={0}",quantity);
            string date = this.tbDate.Text.Trim();
            date = string.IsNullOrEmpty(date) ? "" : string.Format("&date={0}", date);
            //Join and ready the quantity & date to be placed in the URL.
            string queryString = quantity + date;
            // Each part starts with "&", so the first character is swapped for "?". With only a
            // date of "2015-09-25" this gives "?date=2015-09-25", and with both parts
            // "?quantity=30&date=...".
            queryString = string.IsNullOrEmpty(queryString) ? queryString : "?" + queryString.Substring(1);
            //Actually put the quantity and/or date onto the given URL
            url += queryString;
            UpdateLinkURL(url);

            //Invoke the query operation
            XmlDocument doc = EnablerInterfaceUtility.DoEnablerGet(url);
            UpdateResults(doc);
        }

        /// <summary>
        /// Updates the link URL to the HTML tag given and sets it as an A tag. Also make sure the link
        /// will open in a new window instead of the same window.
        /// </summary>
        /// <param name="url">Url for the HTML tag to use.</param>
        private void UpdateLinkURL(string url)
        {
            // This sets the same relative path that the enabler call receives, so the shown link
            // and the actual request always match.
            this.lnkURL.HRef = url;
            this.lnkURL.InnerText = url;
            this.lnkURL.Target = "_blank";
        }

        /// <summary>
        /// Handles the Click event of the btnLookupMultiPrice control.
        /// Will lookup the price from B1 given the multi price lookup XML text field, and
        /// display the resulting XML from the look up operation.
        /// </summary>
        protected void btnLookupMultiPrice_Click(object sender, EventArgs e)
        {
            //First make sure the user has entered the needed value for the multi price lookup text field.
            if (string.IsNullOrEmpty(this.tbItemPriceQuery.Text))
            {
                this.tbResults.Text = "Must enter a query in the Multi-price Lookup field to lookup multiple prices.";
                return;
            }

            string selectedCompany = DetermineSelectedCompany();
            String url = string.Format("/{0}itemprice/batch.aspx", selectedCompany);
            UpdateLinkURL(url);
            //Invoke the Service to execute the query
            XmlDocument doc = EnablerInterfaceUtility.DoEnablerPost(this.tbItemPriceQuery.Text, url);
            UpdateResults(doc);
        }

        /// <summary>
        /// Updates the results text field in the markup to equal the XML payload in the XmlDocument. Also updates
        /// the status text field in the markup to equal the whole response XmlDocument. This is done in the purpose of display.
        /// </summary>
        /// <param name="doc">XmlDocument containing the XML result from executing a query against the service.</param>
        private void UpdateResults(XmlDocument doc)
        {
            XDocument replyDoc = EnablerInterfaceUtility.ToXDocument(doc);
            XNamespace ns = B1ServerEnabler.Utils.WireNamespaces.B1Reply;
            // If the reply has no payload element, payload is null and the next line throws; this
            // method has no catch around it.
            var payload = replyDoc.Root.Element(ns + "payload");
            this.tbResults.Text = payload.ToString();
            this.tbStatus.Text = replyDoc.Root.ToString();
        }

        /// <summary>
        /// Returns the selected company from the ddlCompany drop down list. If no company is selected
        /// then a empty string is returned, otherwise the selected company is returned again as a string
        /// along with a trailing slash "/" to be used when determining the URL to invoke the query service.
        /// <example>
        /// http://{host}/{virtualDirectory}/{companyName}/itemprice/&lt;cardCode&gt;/&lt;itemCode&gt;.aspx
        /// or
        /// http://{host}/{virtualDirectory}/{companyName}/itemprice/batch.aspx
        /// </example>
        /// </summary>
        /// <returns>The selected company from the ddlCompany drop down list with a trailing slash, or an empty string.</returns>
        private string DetermineSelectedCompany()
        {
            string selectedCompany = ddlCompany.SelectedValue;
            // The trailing slash is added here, unlike CompanyURLFragment on the other pages,
            // which adds a leading one. With "ACME" the URL becomes "/ACME/itemprice/batch.aspx",
            // and with no selection it is "/itemprice/batch.aspx".
            selectedCompany = string.IsNullOrEmpty(selectedCompany) ? "" : selectedCompany + "/";
            return selectedCompany;
        }

        /// <summary>
        /// Handles the Click event of the btnLoadMultiSample control.
        /// Populates the tbItemPriceQuery with the SAMPLE_MULTI_QUERY constant, and formats it accordingly.
        /// </summary>
        protected void btnLoadMultiSample_Click(object sender, EventArgs e)
        {
            // Parsing the sample and writing it back out indents the one-line constant so it is
            // readable in the text box.
            XElement queryDoc = XElement.Parse(SAMPLE_MULTI_QUERY);
            this.tbItemPriceQuery.Text = queryDoc.ToString();
        }
    }
}
