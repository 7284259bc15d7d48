/*
 * Sets up the action links on an order or quote details page just before it renders.
 * Page_PreRender takes the document entry from the b1datauri request value, and the status and
 * customer code from the page's Order XML. Three helpers then report whether the document is
 * editable, whether it is cancelable, and whether the signed-in sales employee has write access to
 * the customer. Each helper puts its inputs in Session, binds a B1DataSource, parses the returned
 * XML into a DataSet and reads the first row. The results, OrderPadConfig switches and the user's
 * roles decide which links show and what URLs they carry, and several hidden fields carry document
 * details to the page.
 */
using B1ClientEnabler.Core.UI;
using B1ClientEnabler.Core.Data;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;

namespace QueryPortalTool.content
{
    public class DocViewerButtons : System.Web.UI.UserControl
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl liActivities;
        protected System.Web.UI.WebControls.Literal Literal15;
        protected System.Web.UI.HtmlControls.HtmlGenericControl liEmailDocViewer;
        protected System.Web.UI.WebControls.HyperLink hlEmailDocument;
        protected System.Web.UI.HtmlControls.HtmlGenericControl liCopyToDD;
        protected System.Web.UI.WebControls.Literal copyoptionslbl;
        protected System.Web.UI.HtmlControls.HtmlGenericControl liCopyToOrder;
        protected System.Web.UI.WebControls.HyperLink hlCopyToOrder;
        protected System.Web.UI.WebControls.Literal copytoomobile;
        protected System.Web.UI.WebControls.Literal copytoorderlbl;
        protected System.Web.UI.HtmlControls.HtmlGenericControl liCopyToQuote;
        protected System.Web.UI.WebControls.HyperLink hlCopyToQuote;
        protected System.Web.UI.WebControls.Literal copytoomobileq;
        protected System.Web.UI.WebControls.Literal copytoquotelbl;
        protected System.Web.UI.WebControls.HyperLink h1CopyOrderAltCustomer;
        protected System.Web.UI.WebControls.Literal copytoomobilealt;
        protected System.Web.UI.WebControls.Literal copytoorderaltlbl;
        protected System.Web.UI.WebControls.HyperLink h1CopyQuoteAltCustomer;
        protected System.Web.UI.WebControls.Literal copytoomobilealtq;
        protected System.Web.UI.WebControls.Literal copytoquotealtlbl;
        protected System.Web.UI.HtmlControls.HtmlGenericControl liEditOrder;
        protected System.Web.UI.WebControls.HyperLink hlEditOrder;
        protected System.Web.UI.WebControls.HyperLink hlMakeRefill;
        protected System.Web.UI.WebControls.HyperLink hlClearRefill;
        protected System.Web.UI.WebControls.HyperLink hlCancelDoc;
        protected System.Web.UI.WebControls.Literal LblCancelOrderTitle;
        protected System.Web.UI.WebControls.Literal Literal1;
        protected System.Web.UI.WebControls.Literal LblCancellingOrderConfirm;
        protected System.Web.UI.WebControls.Literal Literal10;
        protected System.Web.UI.WebControls.Literal Literal11;
        protected System.Web.UI.WebControls.Literal Literal2;
        protected System.Web.UI.WebControls.Literal Literal13;
        protected System.Web.UI.WebControls.Literal Literal3;
        protected System.Web.UI.WebControls.HiddenField hdnCardCode;
        protected System.Web.UI.WebControls.HiddenField hdnDocEntry;
        protected System.Web.UI.WebControls.HiddenField hdnDocNum;
        protected System.Web.UI.WebControls.HiddenField hdnDocType;
        protected System.Web.UI.WebControls.HiddenField hdnDocOwner;
        protected System.Web.UI.WebControls.HiddenField hdnIsOrder;
        /// <summary>
        /// Each of these data sources is bound explicitly by one helper method, which then parses
        /// its Data string as XML.
        /// </summary>
        protected B1DataSource isOrderEditable;
        protected B1DataSource isQuoteEditable;
        protected B1DataSource isOrderCancelable;
        protected B1DataSource isQuoteCancelable;
        protected B1DataSource hasAccess;

        /// <summary>
        /// Runs at the prerender stage, so the visibility and URLs set here are what gets rendered.
        /// </summary>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            var dataUri = Request["b1datauri"];
            // The entry is the last path segment up to its first dot: for example
            // "…/oOrders/123.xml" gives "123.xml" and then "123".
            var docEntry = dataUri.Split('/').Last();
            docEntry = docEntry.Substring(0, docEntry.IndexOf('.'));
            hdnDocEntry.Value = docEntry;

            bool isOrderPage = false;
            // In OrderPad10 mode only hdnDocEntry is filled and the four copy links are hidden.
            // The method returns here, so edit, cancel, email and the other hidden fields keep the
            // state they already had.
            if (Global.OrderPadConfig.UseOrderPad10)
            {
                hlCopyToOrder.Visible = false;
                hlCopyToQuote.Visible = false;
                h1CopyOrderAltCustomer.Visible = false;
                h1CopyQuoteAltCustomer.Visible = false;
                return;
            }
            B1Xml order = null;
            // The page is read as one of the two detail page types, and the Order it exposes
            // supplies every XPath value used below.
            if (this.Page is SalesOrderDetails)
            {
                order = (this.Page as SalesOrderDetails).Order;
                isOrderPage = true;
            }
            else
            {
                order = (this.Page as SalesQuoteDetails).Order;
            }

            // DocumentStatus drives the "Close" check in both the editable and the cancelable
            // helpers.
            var payloadStatus = order.GetXPathValueFromPayload("/BOM/BO/Documents/row/DocumentStatus");
            var cardCode = order.GetXPathValueFromPayload("/BOM/BO/Documents/row/CardCode");
            hdnCardCode.Value = cardCode;

            string userSlp = B1AuthenticationResultData.CurrentAuthenticationResultData.B1EmployeeSalesPersonCode;
            // The document kind comes from the URI text, while isOrderPage comes from the page
            // type; cancel rules use the first, edit rules and the link type letter use the
            // second.
            bool isOrder = dataUri.Contains("oOrders");
            bool isQuote = dataUri.Contains("oQuotes");
            bool isDraft = dataUri.Contains("oDrafts");

            hdnIsOrder.Value = isOrder.ToString();

            var hasEditOrderPermission = B1AuthenticationResultData.CurrentAuthenticationResultData.Roles.Contains("Edit Order");
            var hasEditQuotePermission = B1AuthenticationResultData.CurrentAuthenticationResultData.Roles.Contains("Edit Quote");

            // Drafts skip both queries and count as neither editable nor cancelable.
            bool isEditable = !isDraft ? IsDocEditable(docEntry, payloadStatus, cardCode, isOrder) : false;
            bool isCancelable = !isDraft ? IsDocCancelable(docEntry, payloadStatus, cardCode, isOrder) : false;

            // This local bool hides the data source field of the same name within this method;
            // SalesPersonHasAccess reaches the field through this.
            bool hasAccess = SalesPersonHasAccess(userSlp, cardCode);
            bool hasRoleToCancel = false;
            // Without write access, the edit, refill and same-customer copy links are hidden. The
            // alternate-customer copy links still follow the create settings, so the user can copy
            // the document for another customer.
            if (!hasAccess)
            {
                hlEditOrder.Visible = false;
                liEditOrder.Visible = false;
                hlMakeRefill.Visible = false;
                hlClearRefill.Visible = false;
                hlCopyToOrder.Visible = false;
                liCopyToOrder.Visible = false;
                hlCopyToQuote.Visible = false;
                liCopyToQuote.Visible = false;
                h1CopyOrderAltCustomer.Visible = Global.OrderPadConfig.AllowCreatingOrders;
                h1CopyQuoteAltCustomer.Visible = Global.OrderPadConfig.AllowCreatingQuotes;
                liCopyToDD.Visible = Global.OrderPadConfig.AllowCreatingOrders || Global.OrderPadConfig.AllowCreatingQuotes;
            }
            else
            {
                if (isOrderPage)
                {
                    // Edit links are only switched on here. When a condition fails, they keep the
                    // visibility they already had.
                    if ((Global.OrderPadConfig.AllowEditingOrders) && hasEditOrderPermission && isEditable)
                    {
                        hlEditOrder.Visible = true;
                        liEditOrder.Visible = true;
                    }
                }
                else
                {
                    if ((Global.OrderPadConfig.AllowEditingQuotes) && hasEditQuotePermission && isEditable)
                    {
                        hlEditOrder.Visible = true;
                        liEditOrder.Visible = true;
                    }
                }

                // Drafts lose the refill links and the activities item, but keep the copy links
                // below.
                if (isDraft)
                {
                    hlMakeRefill.Visible = false;
                    hlClearRefill.Visible = false;
                    liActivities.Visible = false;
                }
                hlCopyToOrder.Visible = Global.OrderPadConfig.AllowCreatingOrders;
                hlCopyToQuote.Visible = Global.OrderPadConfig.AllowCreatingQuotes;
                h1CopyOrderAltCustomer.Visible = Global.OrderPadConfig.AllowCreatingOrders;
                h1CopyQuoteAltCustomer.Visible = Global.OrderPadConfig.AllowCreatingQuotes;
                liCopyToDD.Visible = Global.OrderPadConfig.AllowCreatingOrders || Global.OrderPadConfig.AllowCreatingQuotes;
                // In IsJalteTo mode the copy and edit links get fixed URL patterns. Otherwise the
                // NavigateUrl values already on the links are used as the patterns in the
                // formatting step below.
                if (Global.QueryPortalConfig.IsJalteTo)
                {
                    hlCopyToOrder.NavigateUrl = "~/obeerorder/copytoorder?type={0}&id={1}&isDraft={2}";
                    hlCopyToQuote.NavigateUrl = "~/obeerorder/copytoquote?type={0}&id={1}&isDraft={2}";
                    hlEditOrder.NavigateUrl = "~/obeerorder/edit?type={0}&docEntry={1}&isDraft={2}";
                    h1CopyOrderAltCustomer.NavigateUrl = "javascript: loadCustomerSelectorDetails('jalteto_order_alt_cust')";
                    h1CopyQuoteAltCustomer.NavigateUrl = "javascript: loadCustomerSelectorDetails('jalteto_quote_alt_cust')";
                }
                else
                {
                    h1CopyOrderAltCustomer.NavigateUrl = "javascript: loadCustomerSelectorDetails('order_alt_cust')";
                    h1CopyQuoteAltCustomer.NavigateUrl = "javascript: loadCustomerSelectorDetails('quote_alt_cust')";
                }

                if (isOrderPage)
                {
                    // With docEntry "123" on an order page, the copy-to-order pattern becomes
                    // "~/obeerorder/copytoorder?type=o&id=123&isDraft=False", since bool formats
                    // as "False" or "True".
                    hlCopyToOrder.NavigateUrl = string.Format(hlCopyToOrder.NavigateUrl, "o", docEntry, isDraft);
                    hlCopyToQuote.NavigateUrl = string.Format(hlCopyToQuote.NavigateUrl, "o", docEntry, isDraft);
                    hlEditOrder.NavigateUrl = string.Format(hlEditOrder.NavigateUrl, "o", docEntry, isDraft);
                }
                else
                {
                    hlCopyToOrder.NavigateUrl = string.Format(hlCopyToOrder.NavigateUrl, "q", docEntry, isDraft);
                    hlCopyToQuote.NavigateUrl = string.Format(hlCopyToQuote.NavigateUrl, "q", docEntry, isDraft);
                    hlEditOrder.NavigateUrl = string.Format(hlEditOrder.NavigateUrl, "q", docEntry, isDraft);
                }

            }

            // Cancel starts hidden. It shows only when the user has write access and the config
            // switch, role and cancelable result all match the document kind from the URI.
            hlCancelDoc.Visible = false;
            if ((isOrder && Global.OrderPadConfig.AllowCancellingOrders) && hasEditOrderPermission && isCancelable)
            {
                hasRoleToCancel = true;
            }

            // Any URI without "oOrders", drafts included, is judged by the quote settings. A draft
            // still stays hidden because isCancelable is false.
            if ((!isOrder && Global.OrderPadConfig.AllowCancellingQuotes) && hasEditQuotePermission && isCancelable)
            {
                hasRoleToCancel = true;
            }

            if (hasAccess && hasRoleToCancel)
            {
                hlCancelDoc.Visible = true;
            }


            //Email
            if (Portals.Shared.Email.EmailUtility.GetPortalSMTPConfig(Global.QueryPortalConfig).IsSMTPEnabled())
            {
                this.liEmailDocViewer.Visible = true;
            }
            else
            {
                this.liEmailDocViewer.Visible = false;
            }

            // These hidden fields are filled only when the method gets past the OrderPad10 return.
            hdnDocNum.Value = order.GetXPathValueFromPayload("/BOM/BO/Documents/row/DocNum");
            hdnDocType.Value = order.GetXPathValueFromPayload("/BOM/BO/AdmInfo/Object");
            hdnDocOwner.Value = order.GetXPathValueFromPayload("/BOM/BO/Documents/row/DocumentsOwner");
        }

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Asks the hasAccess data source for the customer permission row of the given sales
        /// employee. It returns true only when the first row's Permission is "Write".
        /// </summary>
        private bool SalesPersonHasAccess(string userSlp, string cardCode)
        {
            var results = new System.Data.DataSet();
            // SlpCode and CardCode are put in Session just before DataBind and removed right after
            // it, so they are present only for this one query.
            Session.Add("SlpCode", userSlp);
            Session.Add("CardCode", cardCode);
            this.hasAccess.DataBind();
            // A null XmlResolver keeps the reader from fetching any external resource the XML
            // refers to.
            System.Xml.XmlReader xmlReader = new XmlTextReader(new StringReader(this.hasAccess.Data)) { XmlResolver = null };
            results.ReadXml(xmlReader);
            Session.Remove("SlpCode");
            Session.Remove("CardCode");

            if (results.Tables.Count > 0)
            {
                if (results.Tables[0].Rows.Count > 0)
                {
                    // Only the first row counts: "Write" gives true, while any other value, such
                    // as "Read", gives false.
                    return results.Tables[0].AsEnumerable().Select(r => r["Permission"].ToString() == "Write" ? true : false).ToList().First();
                }
            }

            // No table or no rows in the result means no access.
            return false;
        }

        /// <summary>
        /// Reports whether a document is editable. It uses the order or quote data source depending
        /// on isOrder, with docEntry and CardCode passed through Session in the same way as the
        /// access check.
        /// </summary>
        private bool IsDocEditable(string docEntry, string status, string cardCode, bool isOrder)
        {
            // Any status containing "Close" returns false at once without a query. The match is
            // case-sensitive.
            if (status.Contains("Close"))
            {
                return false;
            }

            var results = new System.Data.DataSet();
            Session.Add("docEntry", docEntry);
            Session.Add("CardCode", cardCode);

            // isOrder comes from the URI text, not the page type, so the URI decides which source
            // is queried.
            if (isOrder)
            {
                this.isOrderEditable.DataBind();
                System.Xml.XmlReader xmlReader = new XmlTextReader(new StringReader(this.isOrderEditable.Data)) { XmlResolver = null };
                results.ReadXml(xmlReader);
            }
            else
            {
                this.isQuoteEditable.DataBind();
                System.Xml.XmlReader xmlReader = new XmlTextReader(new StringReader(this.isQuoteEditable.Data)) { XmlResolver = null };
                results.ReadXml(xmlReader);
            }


            Session.Remove("docEntry");
            Session.Remove("CardCode");

            if (results.Tables.Count > 0)
            {
                if (results.Tables[0].Rows.Count > 0)
                {
                    // Any Editable value other than "0" counts as editable: "1" gives true, "0"
                    // gives false.
                    return results.Tables[0].AsEnumerable().Select(r => r["Editable"].ToString() != "0" ? true : false).ToList().First();
                }
            }

            return false;
        }

        /// <summary>
        /// Mirrors IsDocEditable, but uses the cancel data sources and the Cancelable column.
        /// </summary>
        private bool IsDocCancelable(string docEntry, string status, string cardCode, bool isOrder)
        {
            if (status.Contains("Close"))
            {
                return false;
            }

            var results = new System.Data.DataSet();
            Session.Add("docEntry", docEntry);
            Session.Add("CardCode", cardCode);

            if (isOrder)
            {
                this.isOrderCancelable.DataBind();
                System.Xml.XmlReader xmlReader = new XmlTextReader(new StringReader(this.isOrderCancelable.Data)) { XmlResolver = null };
                results.ReadXml(xmlReader);
            }
            else
            {
                this.isQuoteCancelable.DataBind();
                System.Xml.XmlReader xmlReader = new XmlTextReader(new StringReader(this.isQuoteCancelable.Data)) { XmlResolver = null };
                results.ReadXml(xmlReader);
            }


            Session.Remove("docEntry");
            Session.Remove("CardCode");

            if (results.Tables.Count > 0)
            {
                if (results.Tables[0].Rows.Count > 0)
                {
                    // As with Editable, "0" means not cancelable and any other value in the first
                    // row means cancelable.
                    return results.Tables[0].AsEnumerable().Select(r => r["Cancelable"].ToString() != "0" ? true : false).ToList().First();
                }
            }

            return false;
        }
    }
}
