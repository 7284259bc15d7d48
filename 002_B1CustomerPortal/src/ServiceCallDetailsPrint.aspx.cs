/*
 * Printable service call page. On the first request, Page_Load gives the B1Xml control order an
 * argument list that holds only the locale resource and currency code, with no foreign-currency
 * flag. Page_PreRender then adds the branch name and binds order. BindLoadingLines reads the XML
 * text of the LoadingData source into a DataSet.
 */
using System;
using System.Web.UI;
using B1ClientEnabler.Core;
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UI;
using B1ClientEnabler.Core.UOW;
using System.Web.UI.WebControls;
using System.Security.Policy;
using System.Data;
using System.Xml;
using System.IO;

namespace B1CustomerPortal
{
    public partial class ServiceCallDetailsPrint : BasePage
    {
        protected System.Web.UI.WebControls.Literal ltlHeader;
        protected System.Web.UI.WebControls.Literal Literal2;

        protected B1ClientEnabler.Core.UI.B1Xml order;
        protected B1ClientEnabler.Core.UI.B1DataSource LoadingData;

        protected void Page_PreRender(object sender, System.EventArgs e)
        {
            string branchId = order.GetXPathValueFromPayload("BOM/BO/Documents/row/BPL_IDAssignedToInvoice");
            string branchName = GetBranchName(branchId);
            // Adds to the list that Page_Load assigned to order.
            order.TransformArgumentList.AddParam("branchName", "", branchName);
            // Bound after the branch parameter so the transform includes it.
            this.order.DataBind();
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                //This code "string currentResource" has been added to get if the current user language.
                string currentResource = GetCurrentResource(Request.PhysicalApplicationPath);
                System.Xml.Xsl.XsltArgumentList xslArg = new System.Xml.Xsl.XsltArgumentList();
                xslArg.AddParam("localeResx", "", currentResource);
                xslArg.AddParam("currencyCode", "", UserCurrency.IsoCode);
                LoadExtension(xslArg);
                this.order.TransformArgumentList = xslArg;
            }
        }

        private void BindLoadingLines()
        {           
            // Binding comes first so that LoadingData.Data holds the fetched XML before it is
            // parsed.
            LoadingData.DataBind();
            DataSet ds = new DataSet();
            // The XML is parsed from an in-memory string; with XmlResolver set to null, the reader
            // fetches no external DTDs or entities that the text references.
            XmlTextReader reader = new XmlTextReader(new StringReader(LoadingData.Data));
            reader.XmlResolver = null;
            // When the DataSet has no schema, ReadXml infers tables and columns from the XML
            // structure; the DataSet is local to this method.
            ds.ReadXml(reader);
        }
    }
}
