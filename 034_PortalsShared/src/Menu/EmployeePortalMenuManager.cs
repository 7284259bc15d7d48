/*
 * Employee portal menu manager that adds nothing to BaseMenuManager beyond passing its
 * dependencies to the base constructor.
 */
using System.Web;
using log4net;
using B1WebClientAPI.DAL;

namespace Portals.Shared.Menu
{
    public class EmployeePortalMenuManager : BaseMenuManager, IMenuManager
    {
        public EmployeePortalMenuManager(IUnitOfWork uow, ILog log, HttpSessionStateBase session)
            : base(uow, log, session)
        {
        }
    }
}
