/*
 * Static hook for authentication setup; calling RegisterAuth performs no work and changes no
 * state.
 */
namespace QueryPortalTool
{
    using System.IdentityModel.Tokens;
    using System.Web;
    using System.Web.Security;

    public static class AuthConfig
    {
        public static void RegisterAuth()
        {
        }
    }
}
