/*
 * Hides its child content unless impersonation data is present in session; the check runs once
 * during initialisation.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EmpLogin
{
    [ToolboxData("<{0}:IsImpersonator runat=server></{0}:IsImpersonator>")]
    public class IsImpersonator : PlaceHolder
    {
        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);
            if (Context.Session["IMPERSONATEB1USERSESSIONDATA"] == null)
            {
                Visible = false;
            }
        }
    }
}
