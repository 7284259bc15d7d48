/*
 * User control code-behind whose load handler is empty, so the control runs no code of its own
 * when the page loads.
 */
using System;

using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
namespace B1CustomerPortal.content
{
    public partial class changePassWordMainContent : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
