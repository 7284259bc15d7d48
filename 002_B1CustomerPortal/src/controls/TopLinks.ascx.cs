/*
 * Drives the top link bar: on first load it refills the search box from the docNum request
 * parameter, wires the search link to a client script, and shows the reorder link only when the
 * host allows it. The host is either a Web Forms page derived from B1BasePage, checked for a
 * licence code, or an MVC view whose model is an IBaseModel, checked through a licence flag.
 * Clicking search URL-encodes the box text and redirects to the quick-search results page.
 */
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UI;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using welnoTra.BLL.Objects;

namespace B1CustomerPortal.controls
{
    public partial class TopLinks : System.Web.UI.UserControl
    {
        /// <summary>
        /// {0} receives the URL-encoded document number; for example "A 1" is inserted as
        /// docNum=A+1.
        /// </summary>
        protected static string QUICK_SEARCH_URL_TEMPLATE = "~/QuickSearchResults.aspx?docNum={0}";

        /// <summary>
        /// Page load event
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event args</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            //populate top search box with current search if available.
            if (!IsPostBack)
            {
                //get any doc number
                string docNum = HttpUtility.UrlDecode(Request.Params["docNum"]);
                docNumTb.Text = docNum;

                hlSearch.Attributes.Add("onclick", "ShowSearch();");

                if (Page is B1BasePage)
                {
                    var page = (B1BasePage) Page;
                    // When Global.B1WebAPI2 is set the link shows whatever licences the page
                    // holds.
                    if (Global.B1WebAPI2 || page.ProductLicenses.Contains("ZPORCO"))
                        hlqlReorder.Visible = true;
                    else
                        hlqlReorder.Visible = false;
                }
                else if (Page is ViewPage)
                {
                    var page = ((ViewPage)Page).Model as IBaseModel;
                    hlqlReorder.Visible = (Global.B1WebAPI2 || page.IsCustomerPortalOrderPadLicensed);
                }
            }
        }

        /// <summary>
        /// Performs a quick search
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event Args</param>
        protected void searchBtn_Click(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(docNumTb.Text))
            {
                string encodedDocNum = HttpUtility.UrlEncode(docNumTb.Text);
                string quickSearchUrl = string.Format(QUICK_SEARCH_URL_TEMPLATE, encodedDocNum);
                Response.Redirect(quickSearchUrl);
            }
        }

    }
}
