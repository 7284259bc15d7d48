/*
 * Master page code-behind whose load handler takes no action.
 */
using System;

namespace B1ServerWeb {
    public partial class B1ServerWeb : System.Web.UI.MasterPage {

        protected void Page_Load(object sender, EventArgs e) {
        }
    }
}
