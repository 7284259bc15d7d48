/*
 * Picks the menu manager for the current portal type and hands it the current request's session
 * wrapped as HttpSessionStateBase. Any PortalType other than employee, customer or vendor hits the
 * default branch and returns null. The session wrapper is built from HttpContext.Current, so this
 * runs only within a web request.
 */
using log4net;
using B1WebClientAPI.DAL;
using Portals.Shared.Utility;
using System.Web;

namespace Portals.Shared.Menu
{
    public class MenuManagerFactory
    {
        public static IMenuManager GetMenuManager(IUnitOfWork uow, ILog log)
        {
            IMenuManager menuManager = null;

            var session = new HttpSessionStateWrapper(HttpContext.Current.Session);

            switch (PortalUtility.Environment)
            {
                case PortalType.EMPLOYEE:
                    menuManager = new EmployeePortalMenuManager(uow, log, session);
                    break;
                case PortalType.CUSTOMER:
                    menuManager = new CustomerPortalMenuManager(uow, log, session);
                    break;
                case PortalType.VENDOR:
                    menuManager = new VendorPortalMenuManager(uow, log, session);
                    break;
                default:
                    break;
            }

            return menuManager;
        }
    }
}
