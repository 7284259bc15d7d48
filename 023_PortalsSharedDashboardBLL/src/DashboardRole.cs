/*
 * Links a dashboard id to a user role name, both strings.
 */
using System;

namespace Portals.Shared.Dashboard.BLL
{
    public class DashboardRole
    {
        public String DashboardID { get; set; }

        public String UserRole { get; set; }
    }
}
