/*
 * Exposes the configured company connections as an array. On the first request only, it shows
 * pnlMagento when MagentoTest.aspx exists in the application root.
 */
using B1ServerEnabler.Config;
using System;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace B1ServerWeb
{
    public partial class Miscellaneous : System.Web.UI.Page
    {
        public CompanyConnectionInfo[] CompanyConnections { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            // This runs on postbacks too, not only on the first load.
            CompanyConnections = B1ServerEnabler.Config.B1EnablerConfigManager.EnablerConfig.CompanyList.ToArray();

            if (!IsPostBack)
            {
                FileInfo magentoTest = new FileInfo(Request.MapPath("~\\MagentoTest.aspx"));
                if (magentoTest.Exists)
                {
                    this.pnlMagento.Visible = true;
                }
            }
        }
    }
}
