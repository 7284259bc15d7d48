/*
 * Shows the signed-in user's name, linked to the profile page, and the partner code and name from
 * current authentication data.
 */
using B1ClientEnabler.Core.Data;
using System;

namespace B1CustomerPortal.controls
{
    public partial class UserInfo : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // False only for a postback that is also a callback, so plain postbacks refill these
            // too.
            if (!Page.IsPostBack || !Page.IsCallback)
            {
                B1AuthenticationResultData authData = B1AuthenticationResultData.CurrentAuthenticationResultData;

                string sDisplayName = authData.B1WebDisplayName;
                hlUserName.Text = sDisplayName;
                hlUserName.NavigateUrl = "~/myprofile.aspx?breadcrumbType=RESET";
                ltlCompanyName.Text = authData.B1BusinessPartnerCode + " - " + authData.B1BusinessPartnerCardName;
            }
        }
    }
}
