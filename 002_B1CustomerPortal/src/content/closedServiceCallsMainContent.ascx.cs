/*
 * User control code-behind whose load handler is empty, doing nothing at load.
 */
using System;

namespace B1CustomerPortal.content
{
    public partial class closedServiceCallsMainContent : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
