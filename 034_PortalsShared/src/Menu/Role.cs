/*
 * One row of the menu role query: a menu item code paired with one role name allowed to see it.
 */
namespace Portals.Shared.Menu {
	public class Role {
		public string MenuItemCode { get; set; }
		public string RoleName { get; set; }
	}
}
