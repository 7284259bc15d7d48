/*
 * Shows an external page inside an iframe. The URL query value is URL-decoded, resolved against
 * the current request URL, and used as the frame source only when the result is http or https.
 */
using System;
using System.Web;

namespace QueryPortalTool
{
    public class ExternalPage : BasePage
    {
        protected System.Web.UI.WebControls.Literal ltlTitle;
        protected B1ClientEnabler.Core.UI.B1Validator B1Validator1;
        protected System.Web.UI.HtmlControls.HtmlGenericControl iframe;

        protected void Page_Load(object sender, EventArgs e)
        {
            BreadcrumbPageTitle = Resources.AppStrings.BreadcrumbExternalPage;
            // Do not reset.
            BreadcrumbReset = false;
            // Non-null is necessary
            BreadcrumbId = "Embed";

            if(Request.Params["URL"] != null)
            {
                string url = HttpUtility.UrlDecode(Request.QueryString["URL"].ToString());

                Uri frameUri;
                // A relative value resolves under the current request's folder; results with any
                // other scheme are dropped and this code leaves src unset.
                if (Uri.TryCreate(Request.Url, url, out frameUri)
                    && (frameUri.Scheme == Uri.UriSchemeHttp || frameUri.Scheme == Uri.UriSchemeHttps))
                {
                    iframe.Attributes["src"] = frameUri.AbsoluteUri;
                }
            } 
        }
    }
}
