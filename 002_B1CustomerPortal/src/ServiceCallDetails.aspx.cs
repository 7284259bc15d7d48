/*
 * Code-behind for a service call viewer made of an XSLT-rendered B1Xml control and a grid of
 * related activities. Page_Load fills the grid from the XML of the LoadingData source. On first
 * load it also sets the transform's locale and currency parameters, the print link and the email
 * item's visibility. Page_PreRender copies customer and call id from the payload into hidden
 * fields, registers the document for emailing, binds the viewer and adds the breadcrumb. The
 * grid's DataBinding handler reloads the lines only when no source is set.
 */
using System;
using System.Data;
using System.IO;
using System.Web.UI.WebControls;
using System.Xml;
using Portal.Shared;
using System.Xml.Xsl;
using Portals.Shared.Email;

namespace B1CustomerPortal
{
    /// <summary>
    /// Represents the service call details page on ASPX detaching the design from the code behind file
    /// </summary>
    public class ServiceCallDetails : BasePage
    {
        protected Literal ltlTitle;
        protected B1ClientEnabler.Core.UI.B1Validator B1Validator1;
        protected HyperLink hlPrint;
        protected System.Web.UI.HtmlControls.HtmlGenericControl liEmailDocViewer;
        protected HyperLink hlEmailDocument;
        protected Literal ltlHeader;
        protected B1ClientEnabler.Core.UI.B1Xml order;
        protected Literal ltlRelated;
        protected DevExpress.Web.ASPxGridView gridRelatedActs;
        protected B1ClientEnabler.Core.UI.B1DataSource LoadingData;
        protected Portal.Shared.Controls.EmailDocument emailDocument;
        protected HiddenField hdnCardCode;
        protected HiddenField hdnDocEntry;
        protected HiddenField hdnDocNum;
        protected HiddenField hdnDocType;

        protected void Page_Load(object sender, EventArgs e)
        {
            // This condition is false only for a postback that is also a callback, so the grid is
            // rebuilt on every other request.
            if (!IsPostBack || !IsCallback)
            {
                BindLoadingLines();
            }

            if (Page.IsPostBack == false)
            {
                string currentResource = GetCurrentResource(this.Request.PhysicalApplicationPath);
                var xsltArgs = new XsltArgumentList();
                xsltArgs.AddParam("localeResx", "", currentResource);
                xsltArgs.AddParam("currencyCode", "", UserCurrency.IsoCode);
                LoadExtension(xsltArgs);
                order.TransformArgumentList = xsltArgs;

                hlPrint.NavigateUrl = "~/docviewers/ServiceCallDetailsPrint.aspx?" + this.Request.QueryString;
                if (Portals.Shared.Email.EmailUtility.GetPortalSMTPConfig(Global.CustomerPortalConfig).IsSMTPEnabled() == true)
                {
                    this.liEmailDocViewer.Visible = true;
                }
                else
                {
                    this.liEmailDocViewer.Visible = false;
                }
            }
        }


        protected void Page_PreRender(object sender, EventArgs e)
        {
            hdnCardCode.Value = order.GetXPathValueFromPayload("/NewDataSet/Table/customer");
            hdnDocEntry.Value = order.GetXPathValueFromPayload("/NewDataSet/Table/callID");
            hdnDocNum.Value = order.GetXPathValueFromPayload("/NewDataSet/Table/callID");
            // The object type is a fixed value rather than read from the payload, and the call id
            // fills both the entry and number fields.
            hdnDocType.Value = "191";

            // Add document to EmailDocument
            DocumentEmailSessionManager.AddSessionDocument(order, emailDocument);

            // Binding happens here, after Page_Load has assigned the transform arguments and the
            // hidden fields have been filled.
            order.DataBind();

            //Add breadcrumb control
            BreadcrumbAddDocViewerDetails("ServiceCallDetails", Resources.AppStrings.BreadcrumbServiceCallDetails, false, hdnDocNum.Value);
        }

        protected void grid_DataBinding(object sender, EventArgs e)
        {
            // If a source is already set, for example by Page_Load in the same request, binding
            // proceeds with it instead of parsing the XML again.
            if (this.gridRelatedActs.DataSource != null)
            {
                return;
            }

            BindLoadingLines();
        }

        private void BindLoadingLines()
        {
            LoadingData.DataBind();

            // Parses the source's XML string into a DataSet; setting XmlResolver to null keeps the
            // reader from resolving external resources such as DTDs.
            DataSet xmlDS = new DataSet();
            XmlTextReader xmlreader = new XmlTextReader(new StringReader(this.LoadingData.Data));
            xmlreader.XmlResolver = null;
            xmlDS.ReadXml(xmlreader);
            // Only the first table that ReadXml inferred from the XML structure is bound to the
            // grid.
            this.gridRelatedActs.DataSource = xmlDS.Tables[0];
            this.gridRelatedActs.DataBind();
        }
    }
}
