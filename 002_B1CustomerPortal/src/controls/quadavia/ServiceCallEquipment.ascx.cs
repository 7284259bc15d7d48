/*
 * Registers the equipment service-call script once per page and exposes the request's U_insID, or
 * "0" when absent, as a public property.
 */
using B1CustomerPortal.objects;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace B1CustomerPortal.controls.quadavia
{
	public partial class ServiceCallEquipment : System.Web.UI.UserControl
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			ClientScriptManager csm = Page.ClientScript;
			// The key check keeps several instances of this control from emitting the script tag
			// twice.
			if (!csm.IsStartupScriptRegistered("quadaviaJS"))
			{
				string jsUri = this.Page.ResolveClientUrl("~/assets/js/quadavia/newServiceCall.js");
				csm.RegisterStartupScript(GetType(), "quadaviaJS", "<script type=\"text/javascript\" src=" + jsUri
					+ "></script>");
			}

			U_insID = Request["U_insID"] != null ? Request["U_insID"].ToString() : "0";
		}
        
        public string U_insID { get; private set; }
	}
}
