/*
 * Code-behind for a Web Forms page that takes BasePage's licensing, theme and master-page setup
 * and adds no load logic.
 */
namespace QueryPortalTool
{
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;

    public partial class WebForm1 : BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
