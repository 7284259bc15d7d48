/*
 * Error page code-behind; the empty load handler sets nothing, so the markup supplies all
 * displayed content.
 */
namespace QueryPortalTool
{
    using System;
    using System.Web.UI;

    public partial class _500 : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
