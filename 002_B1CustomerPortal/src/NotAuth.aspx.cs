/*
 * Code-behind for a page deriving from BasePage that declares a title literal, a rounded panel
 * with its content and a message literal; its load handler does no work, so the markup supplies
 * everything shown.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using B1ClientEnabler;
using B1ClientEnabler.Core;
using B1ClientEnabler.Core.Data;
using B1CustomerPortal;

namespace B1CustomerPortal
{
	public class NotAuth : BasePage
	{
        protected Literal ltlTitle;
        protected DevExpress.Web.ASPxRoundPanel rpReadOnlyError;
        protected DevExpress.Web.PanelContent errPanel;
        protected Literal ltlNotAuth;
		protected void Page_Load(object sender, EventArgs e)
		{
            
		}
	}
}
