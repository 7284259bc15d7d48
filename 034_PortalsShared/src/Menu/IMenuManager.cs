using System.Collections.Generic;
using B1ClientEnabler.Core.Data;
using Portals.Shared.Models;

namespace Portals.Shared.Menu
{
    public interface IMenuManager
    {
        /// <summary>
        /// Get Menu items
        /// </summary>
        /// <param name="menuType">Current menu string. Valid values are 1001(Employee), ZPORC001(Customer), 1002(Vendor), ZPORCWEL001(Welcome)</param>
        /// <param name="authData">A B1AuthenticationResultData typically created when authenticating using B1ClientEnabler</param>
        List<IMenuItem> GetMenu(string menuType, B1AuthenticationResultData authData);
        /// <summary>
        /// Looks up a report by its identifier.
        /// </summary>
        Report FindReport(string id);
        /// <summary>
        /// Clears the manager's state so the next GetMenu call starts over.
        /// </summary>
        void Reset();
    }
}
