/*
 * Error page code-behind; its load handler does nothing.
 */
using System;

namespace B1ServerWeb {
    public class ErrorPage : System.Web.UI.Page {
        protected void Page_Load(object sender, EventArgs e) {
        }
    }
}
