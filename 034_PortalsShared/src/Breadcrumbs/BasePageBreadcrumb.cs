/*
 * Records the current page in a per-tab breadcrumb trail held by BreadcrumbHelper. At
 * InitComplete, if the override cookie holds JSON, each tab listed in it has its trail replaced.
 * At PreRenderComplete, if the breadcrumb cookie exists, the page adds its own entry, but only
 * when it has a title. Derived pages set the Breadcrumb* properties, for example through
 * BreadcrumbAddDocViewerDetails, before PreRenderComplete reads them.
 */
using Newtonsoft.Json;
using Portals.Shared.Breadcrumbs.Services;
using System;
using System.Collections.Generic;

namespace Portals.Shared.Breadcrumbs
{
    public class BasePageBreadcrumb : B1ClientEnabler.Core.UI.B1BasePage
    {
        /// <summary>
        /// These values are read only in Page_PreRenderComplete, so setting them after that event
        /// has no effect on this request.
        /// </summary>
        public virtual String BreadcrumbId { get; set; }
        public virtual String BreadcrumbPageTitle { get; set; }
        public virtual String BreadcrumbUrl { get; set; }
        /// <summary>
        /// This is the default reset flag; a breadcrumbType request value equal to RESET in any
        /// letter case forces a reset even when this is false.
        /// </summary>
        public virtual Boolean BreadcrumbReset { get; set; }
        public virtual Boolean BreadcrumbMatchOnId { get; set; }

        protected void Page_InitComplete(object sender, EventArgs e)
        {
            // The tab id comes from the query string and is turned into the guid that keys the
            // trail for one browser tab.
            var tabIdGuid = BreadcrumbHelper.GetTabIdGuid(Request.QueryString[BreadcrumbHelper.BREADCRUMB_TAB_ID_QRY_PARAM_NAME]);
            var breadcrumbHelper = new BreadcrumbHelper();
            // Use the cookie to replace the session breadcrumbs
            if (breadcrumbHelper.DoesBreadcrumbStateOverrideCookieExist())
            {
                var breadcrumbStateOverrideCookieValue = breadcrumbHelper.RetrieveBreadcrumbStateOverrideCookieValue();
                if (!String.IsNullOrEmpty(breadcrumbStateOverrideCookieValue))
                {
                    // The cookie is expected to hold a JSON array of BreadcrumbModel; each
                    // element's TabId selects the trail that its Breadcrumbs replace, and tabs not
                    // listed keep their trail.
                    var breadcrumbStateOverrideCookieModels = JsonConvert.DeserializeObject<List<BreadcrumbModel>>(breadcrumbStateOverrideCookieValue);
                    breadcrumbStateOverrideCookieModels.ForEach(x => {
                        breadcrumbHelper.ReplaceBreadcrumbs(x.TabId, x.Breadcrumbs);
                    });
                }
            }
        }

        protected void Page_PreRenderComplete(object sender, EventArgs e)
        {
            // The tab id is parsed the same way as in Page_InitComplete, so both events act on the
            // same trail.
            var tabIdGuid = BreadcrumbHelper.GetTabIdGuid(Request.QueryString[BreadcrumbHelper.BREADCRUMB_TAB_ID_QRY_PARAM_NAME]);
            var breadcrumbHelper = new BreadcrumbHelper();

            if (breadcrumbHelper.DoesBreadcrumbCookieExist()) // Otherwires it won't display the breadcrumbs in the first place
            {
                // Get the breadcrumb parameters via query string
                var breadcrumbType = Request.Params["breadcrumbType"]; // This works for apps/myportal-???.aspx
                var breadcrumbTitle = Request.Params["breadcrumbTitle"]; // This works for apps/myportal-???.aspx
                // The flag is copied to a local so that a RESET query value affects only this
                // request and leaves the property unchanged.
                var breadcrumbReset = BreadcrumbReset;
                if (!String.IsNullOrEmpty(breadcrumbType))
                {
                    // ToUpper makes the match case-insensitive: "reset", "Reset" and "RESET" all
                    // equal the RESET enum name.
                    if (breadcrumbType.ToUpper() == BreadcrumbHelper.BreadcrumbCommand.RESET.ToString())
                        breadcrumbReset = true;
                }
                // An entry needs a title, and the property takes priority over the query value;
                // for example, an empty BreadcrumbPageTitle with breadcrumbTitle "Orders" adds
                // "Orders".
                if (!String.IsNullOrEmpty(BreadcrumbPageTitle) || !String.IsNullOrEmpty(breadcrumbTitle))
                {
                    // With no explicit URL, the full request URL is stored, query string included,
                    // so returning through the breadcrumb restores the same parameters.
                    var breadcrumbUrl = String.IsNullOrEmpty(BreadcrumbUrl) ? Request.Url.ToString() : BreadcrumbUrl;
                    // BreadcrumbId, the resolved title and URL, the reset flag and
                    // BreadcrumbMatchOnId vary per page; the remaining literal arguments are the
                    // same for every page.
                    breadcrumbHelper.Add(tabIdGuid, BreadcrumbId, String.IsNullOrEmpty(BreadcrumbPageTitle) ? breadcrumbTitle : BreadcrumbPageTitle, breadcrumbUrl, breadcrumbReset, false, false, String.Empty, BreadcrumbMatchOnId, true);
                }
            }
        }

        /// <summary>
        /// This only sets the Breadcrumb* properties; the entry itself is added later by
        /// Page_PreRenderComplete.
        /// </summary>
        protected void BreadcrumbAddDocViewerDetails(string id, string title, bool resetBreadcrumb = false, string docNum = null)
        {
            var dataUri = Request["b1datauri"];
            var docId = String.Empty;
            // Extract the system generated document key as the docId
            if (!String.IsNullOrEmpty(dataUri))
            {
                // Only works for system generated document key
                var regexDataUriSystemGeneratedDocKeySuffixMatch = System.Text.RegularExpressions.Regex.Match(dataUri, @"\d+(?=.aspx)");
                docId = regexDataUriSystemGeneratedDocKeySuffixMatch.Value;
            }
            // Override the doc id with the doc number
            if (!String.IsNullOrEmpty(docNum))
            {
                // A supplied document number always replaces the key taken from the URL.
                docId = docNum;
            }
            // For example, id "ORDR" with docId "123" gives the id "ORDR123" and, with title
            // "Sales Order", the title "Sales Order (123)"; without a docId, id and title are used
            // unchanged.
            BreadcrumbId = id + (String.IsNullOrEmpty(docId) ? "" : $"{docId}");   // Works for docs
            BreadcrumbPageTitle = title + (String.IsNullOrEmpty(docId) ? "" : $" ({docId})");  // Works for docs
            BreadcrumbReset = resetBreadcrumb;
            BreadcrumbMatchOnId = true;
        }
    }
}
