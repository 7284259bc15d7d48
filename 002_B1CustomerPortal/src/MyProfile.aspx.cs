/*
 * Sets the breadcrumb for the profile page and, on the first render only, builds the XSLT
 * parameters for the businessPartners XML control. The parameters are the resource folder, the
 * user's currency code, whether the business partner's currency counts as foreign, any extension
 * parameters added by the base page, and the web display and user names. All user details are read
 * from B1AuthenticationResultData.CurrentAuthenticationResultData, which the private properties
 * below also wrap.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UI;
using B1CustomerPortal.utility;
using System.Xml.Xsl;

namespace B1CustomerPortal
{
    public partial class MyProfile : BasePage
    {
        #region Standard PageLifeCycle

        protected void Page_Load(object sender, EventArgs e)
        {
            this.BreadcrumbPageTitle = Resources.AppStrings.BreadcrumbMyProfile;
            this.BreadcrumbId = "MyProfile";
        }

        #region overrided methods

        protected override void OnPreInit(EventArgs e)
        {
            // Both properties dereference the current authentication data without a null check, so
            // they are only touched inside this guard.
            if (B1AuthenticationResultData.CurrentAuthenticationResultData != null)
            {
                var displayName = this.DisplayUserName;
                var username = this.UserName.ToLower();
            }

            base.OnPreInit(e);
        }

        protected void ChangePassword(object sender, System.EventArgs e)
        {
            this.Response.Redirect("~/ChangePassword.aspx");
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The argument list is built only on the initial request, not on postbacks.
            if (!IsPostBack)
            {
                B1AuthenticationResultData authData = B1AuthenticationResultData.CurrentAuthenticationResultData;
                string appFolder = BasePage.GetCurrentResource(this.Request.PhysicalApplicationPath);
                // True only when the portal configuration maps the business partner's currency to
                // the Foreign currency type.
                bool isForeignCurrency = Global.CustomerPortalConfig.GetUserCurrencyType(this.CurrentUser.B1BusinessPartnerCurrency) == welnoTra.BLL.Objects.BPCurrencyType.Foreign;

                XsltArgumentList argList = new XsltArgumentList();
                argList.AddParam("localeResx", "", appFolder);
                argList.AddParam("currencyCode", "", this.UserCurrency.IsoCode);
                argList.AddParam("isForeignCurrency", "", isForeignCurrency);
                // The base page receives the list after the locale and currency parameters and
                // before the user-name parameters are added.
                base.LoadExtension(argList);
                argList.AddParam("B1DISPLAYNAME", "", authData.B1WebDisplayName);
                argList.AddParam("B1USERNAME", "", authData.B1WebUserName);
                
                // Handing the list to the XML control makes these values available as parameters
                // to its transform.
                this.businessPartners.TransformArgumentList = argList;
            }
            base.OnPreRender(e);
        }
       
        #endregion
       
        /// <summary>
        /// No null check here: callers must make sure authentication data exists first.
        /// </summary>
        private string DisplayUserName
        {
            get
            {
                B1AuthenticationResultData authData = B1AuthenticationResultData.CurrentAuthenticationResultData;
                return authData.B1WebDisplayName;
            }
        }

        private string UserName
        {
            get
            {
                B1AuthenticationResultData authData = B1AuthenticationResultData.CurrentAuthenticationResultData;
                return authData.B1WebUserName;
            }
        }

        #endregion      
    }
}
