/*
 * Reports whether the current request's session holds impersonated user data of the expected type.
 */
using B1ClientEnabler.Core.Data;
using System.Web.UI.WebControls;

namespace EmpLogin
{
    public class Impersonation
    {
        public static bool UserIsImpersonating()
        {
            return System.Web.HttpContext.Current.Session["IMPERSONATEB1USERSESSIONDATA"] is B1AuthenticationResultData;
        }
    }
}
