/*
 * Defines DASHBOARD_CONFIG, a compile-time constant whose value equals its name.
 */
using System.Security.Cryptography;
using System.Web;

namespace Portals.Shared.Dashboard.BLL
{
	public class DashboardConstants
	{
		public const string DASHBOARD_CONFIG = "DASHBOARD_CONFIG";
	}
}
