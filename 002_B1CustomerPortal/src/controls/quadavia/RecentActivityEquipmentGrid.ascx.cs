/*
 * Code-behind for a DevExpress equipment grid control; its empty load handler binds no data.
 */
using B1CustomerPortal.objects;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace B1CustomerPortal.controls.quadavia
{
    public partial class RecentActivityEquipmentGrid : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            
        }
    }
}
