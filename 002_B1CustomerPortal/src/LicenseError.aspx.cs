/*
 * Code-behind for a page that declares three Literal controls; its Page_Load is empty, so this
 * code sets no content.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using B1ClientEnabler.Core;

namespace B1CustomerPortal
{
    public partial class LicenseError : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.Literal ltlTitle;
        protected System.Web.UI.WebControls.Literal ltlHeader;
        protected System.Web.UI.WebControls.Literal ltlLicenseError;       

        protected void Page_Load(object sender, EventArgs e)
        {
            
        }
    }
}
