using System;
using System.Collections.Generic;
using System.Web.UI;
using B1ClientEnabler.Core.Data;

namespace B1ClientEnabler.Core.UI
{
    /// <summary>
    /// Base of the portals' WebForms pages: the signed-in user's login result, the product
    /// licences the enabler reports, the page's B1DataSources; a page the licences do not cover
    /// (IsPageLicensed false) is sent to NoLicensePage.
    /// </summary>
    public class B1BasePage : Page
    {
        public string NoLicensePage { get; set; }

        public B1AuthenticationResultData B1UserData
        {
            get { return B1AuthenticationResultData.CurrentAuthenticationResultData; }
        }

        public List<string> ProductLicenses
        {
            get { return B1LicenseResultData.GetLicenseInformation(); }
        }

        public virtual bool IsPageLicensed(List<string> AvailableLicenses)
        {
            return true;
        }

        protected override void OnInit(EventArgs e)
        {
            if (!IsPageLicensed(ProductLicenses))
            {
                Response.Redirect(NoLicensePage);
            }
            base.OnInit(e);
        }

        public B1DataSource GetB1DataSource(string dataSourceID)
        {
            return (B1DataSource)B1ControlUtility.FindDataSourceControl(this, dataSourceID);
        }
    }
}
