/*
 * Code-behind for the index page; its load handler does nothing.
 */
using System;

namespace B1ServerWeb
{
    public partial class index : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
          
        }
    }
}
