/*
 * Static helpers that turn menu query rows into MenuItem objects, order siblings, build link
 * targets, check role access and walk a built menu tree. SortByPreviousSibling and
 * NewMenuItemFromRow are used while GetMenu assembles a menu. FindMenuEntry, GetParents and
 * GetFullUrl work on a finished tree, flattening it first by default. The sort and parent-walk
 * loops are capped by the MaxLoopIterations app setting, which defaults to 1000.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Web;
using B1WebClientAPI.DAL;
using log4net;
using Newtonsoft.Json;
using Portals.Shared.Utility;

namespace Portals.Shared.Menu {
	public static class MenuHelper {

		readonly static ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Items with no PreviousSibling start the list in input order. Each pass inserts every
		/// unplaced item directly after its previous sibling once that sibling is placed, repeating
		/// until all items are placed. For example, with A (no prev), C (prev B) and B (prev A):
		/// pass one yields [A,B], and pass two yields [A,B,C]. Inactive items are dropped only
		/// after sorting, so they can still anchor their successors.
		/// </summary>
		public static List<IMenuItem> SortByPreviousSibling(this List<IMenuItem> toSort) {
			var sortedMenu = new List<IMenuItem>();

			try
			{
				if (toSort.Count > 0)
				{
					var codes        = toSort.Select(x => x.Code);
					// Entries are flagged as invalid once, before sorting starts, when their
					// PreviousSibling names a code absent from the input.
					var invalidEntries = toSort.Where(x => !string.IsNullOrWhiteSpace(x.PreviousSibling) && !codes.Contains(x.PreviousSibling)).ToList();

					var firstItems = toSort.Where(x => string.IsNullOrWhiteSpace(x.PreviousSibling));
					sortedMenu.AddRange(firstItems);

					var counter       = 0;
					var maxIterations = Convert.ToInt32(ConfigurationManager.AppSettings["MaxLoopIterations"] ?? "1000");

					do
					{
						foreach (var toSortItem in toSort)
						{
							// Only process menu items not already in sorted list
							if (sortedMenu.Any(x => ReferenceEquals(x, toSortItem)))
							{
								// Placement is checked by reference rather than by Code, so
								// distinct items sharing a Code are each placed.
								continue;
							}

							// Menu items with invalid previous sibling entries will be temporarily added to the end of the list for later processing
							if (invalidEntries.Any(x => x.Code == toSortItem.Code))
							{
								// Parking invalid entries at the end lets the count comparison
								// reach equality; they are replaced after the loop.
								sortedMenu.Add(toSortItem);
								continue;
							}

							var previousSibling = sortedMenu.Find(x => x.Code == toSortItem.PreviousSibling);

							if (previousSibling != null)
							{
								var siblingIndex = sortedMenu.IndexOf(previousSibling);
								// Inserting right after the sibling reverses items that share a
								// predecessor. For A with B and C both pointing to A, one pass
								// yields [A,C,B].
								sortedMenu.Insert(siblingIndex + 1, toSortItem);
							}
						}

						counter++;

						if (counter > maxIterations)
						{
							// A cycle such as A pointing to B and B pointing to A never gets
							// placed, so counts never match and the cap raises this exception.
							throw new Exception("Error sorting menu items. Infinite loop detected (max. loop iterations exceeded).");
						}

					} while (toSort.Count != sortedMenu.Count);

					// Remove invalid menu items from sorted menu
					if (invalidEntries != null && invalidEntries.Any())
					{
						// Each invalid entry is re-added at the end as a placeholder marked "Menu
						// Error!" with an empty Href and no children. It keeps Active, so an
						// inactive one is still filtered out below.
						sortedMenu.RemoveAll(x => invalidEntries.Any(y => y.Code == x.Code));
						foreach (var invalidEntry in invalidEntries)
						{
							_log.Error($"Invalid menu entry. PreviousSibling does not point to valid sibling. Entry details: {JsonConvert.SerializeObject(invalidEntry)}");
							sortedMenu.Add(
								new MenuItem
								{
									Type = invalidEntry.Type,
									DisplayName = $"Menu Error! ({invalidEntry.Code} - {invalidEntry.DisplayName})",
									Code = invalidEntry.Code,
									Name = invalidEntry.Name,
									Href = "",
									CssClass = invalidEntry.CssClass,
									Icon = invalidEntry.Icon,
									Key = invalidEntry.Key,
									PreviousSibling = invalidEntry.PreviousSibling,
									Parent = invalidEntry.Parent,
									Children = new List<IMenuItem>(),
									Target = "_self",
									AvailableAll = invalidEntry.AvailableAll,
									IsPinned = invalidEntry.IsPinned,
									Menu = invalidEntry.Menu,
									Active = invalidEntry.Active
								}
							);
						}
					}
				}
			}
			catch (Exception e)
			{
				// The log names the Parent of the first input item, or "Root" for top-level lists.
				var parent = "Root";
				var item   = toSort.FirstOrDefault();
				if (item != null)
				{
					parent = !string.IsNullOrWhiteSpace(item.Parent) ? item.Parent : parent;
				}
				_log.Error($"Failed to sort collection for item {parent}");

				throw e;
			}

			// The check is case-sensitive, so only an Active value of exactly "Y" survives.
			sortedMenu = sortedMenu.Where(x => x.Active == "Y").ToList();

			return sortedMenu;
		}

		public static MenuItem NewMenuItemFromRow(DataRow r) {
			try {
				return new MenuItem {
					Code = r["Code"].ToString(),
					Name = r["Name"].ToString(),
					Active = r["U_Active"].ToString(),
					DisplayName = r["U_WebDisplayName"].ToString(),
					PreviousSibling = Convert.IsDBNull(r["U_PrevSiblingEntry"]) ? "" : r["U_PrevSiblingEntry"].ToString(),
					Parent = Convert.IsDBNull(r["U_ParentEntry"]) ? "" : r["U_ParentEntry"].ToString(),
					Type = Convert.IsDBNull(r["U_LinkType"]) ? "" : r["U_LinkType"].ToString(),
					Key = Convert.IsDBNull(r["U_LinkKey"]) ? "" : r["U_LinkKey"].ToString(),
					Target = Convert.IsDBNull(r["U_OpenNew"]) ? "" : r["U_OpenNew"].ToString(),
					CssClass = Convert.IsDBNull(r["U_CssClass"]) ? "" : r["U_CssClass"].ToString(),
					Icon = Convert.IsDBNull(r["U_MenuIconID"]) ? "" : r["U_MenuIconID"].ToString(),
					Href = GenerateHref(r),
					AvailableAll = Convert.IsDBNull(r["U_AvailableAll"]) ? "" : r["U_AvailableAll"].ToString(),
					TemplateProps = JsonConvert.DeserializeObject<ExpandoObject>(Convert.IsDBNull(r["U_TemplateProps"]) ? "{}" : r["U_TemplateProps"].ToString()),
					IsPinned = Convert.IsDBNull(r["IsPinned"]) ? "N" : r["IsPinned"].ToString(),
                    Menu = Convert.IsDBNull(r["U_Menu"]) ? "" : r["U_Menu"].ToString(),
                    IsoCode = Convert.IsDBNull(r["U_IsoCode"]) ? "" : r["U_IsoCode"].ToString(),
                    BaseUrl = $"{HttpContext.Current.Request.Url.Scheme}://{HttpContext.Current.Request.Url.Authority}{(HttpContext.Current.Request.ApplicationPath == "/" ? "" : HttpContext.Current.Request.ApplicationPath)}/"
                };
			}
			catch (Exception e) {
				_log.Error("Could not create a new menuitem from row");
				throw e;
			}
		}

		public static string GenerateHref(DataRow r) {
			return GenerateHref(Convert.IsDBNull(r["U_LinkType"]) ? "" : r["U_LinkType"].ToString(),
				Convert.IsDBNull(r["U_URL"]) ? "" : r["U_URL"].ToString(),
				Convert.IsDBNull(r["U_LinkKey"]) ? "" : r["U_LinkKey"].ToString());
		}

		/// <summary>
		/// Types S and V return the stored URL unchanged. G, P and C map to
		/// "menu/report/{type}/{linkKey}", keeping the type's original case. Collection keys are
		/// path-encoded: "Summer Sale" becomes "collection/Summer%20Sale", and "A&amp;B" switches
		/// to the query form "collection?id=A%26B". A blank or unknown type yields an empty string.
		/// </summary>
		public static string GenerateHref(string type, string url, string linkKey) {
			if (string.IsNullOrWhiteSpace(type))
				return string.Empty;

			if (type.Equals("S", StringComparison.InvariantCultureIgnoreCase) ||
				type.Equals("V", StringComparison.InvariantCultureIgnoreCase))
				return url;

			if (type.Equals("G", StringComparison.InvariantCultureIgnoreCase) ||
				type.Equals("P", StringComparison.InvariantCultureIgnoreCase) ||
				type.Equals("C", StringComparison.InvariantCultureIgnoreCase))
				return $"menu/report/{type}/{linkKey}";

			if (type.Equals("Collection", StringComparison.InvariantCultureIgnoreCase))
            {
                var encodedKey = HttpUtility.UrlPathEncode(linkKey);

                if (encodedKey.Contains("&"))
                {
                    return $"collection?id={encodedKey.Replace("&", "%26")}";
                }
                return $"collection/{encodedKey}";
            }

			return string.Empty;
		}

		/// <summary>
		/// Each item is compared only with the first earlier item having the same Code, and it is
		/// dropped only when every compared field matches that item. With X, then Y and Y2 sharing
		/// X's Code, where Y2 equals Y but not X, all three are kept.
		/// </summary>
		public static List<IMenuItem> RemoveDuplicates(this List<IMenuItem> input) {
			var filtered = new List<IMenuItem>();

			foreach (var item in input) {
				var existingItem = filtered.FirstOrDefault(x => x.Code == item.Code);

				if (existingItem != null) {
					if (existingItem.CheckPerfectDup(item) == false) {
						filtered.Add(item);
					}
				}
				else {
					filtered.Add(item);
				}

			}

			return filtered;
		}

		/// <summary>
		/// An entry with both Key and Type blank counts as a category.
		/// </summary>
		public static bool IsCategory(this IMenuItem currentItem) {
			if (string.IsNullOrWhiteSpace(currentItem.Key) && string.IsNullOrWhiteSpace(currentItem.Type))
				return true;

			return false;
		}
		/// <summary>
		/// One report per row for the current application id; ID comes from MenuID, which is the
		/// value FindReport matches on.
		/// </summary>
		public static List<Models.Report> GetReports(IUnitOfWork uow) {
			var query = new List<KeyValuePair<string, object>>();
			query.Add(new KeyValuePair<string, object>("APPID", PortalUtility.ApplicationId));
			return uow.QueryAsDataset("_QPT_REPORTS.aspx", query.ToArray()).Tables[0].AsEnumerable().Select(
				r => new Models.Report() {
					QueryName = r["QueryName"].ToString(),
					CacheDuration = r["U_SecondsToCache"].ToString(),
					QueryID = r["QueryID"].ToString(),
					DisplayType = r["U_DisplayType"].ToString(),
					DisplayName = r["DisplayName"].ToString(),
					URL = r["U_URL"].ToString(),
					OpenNew = r["U_OpenNew"].ToString(),
					ID = r["MenuID"].ToString(),
					DefaultView = r["U_DefaultView"].ToString()
				}
				).ToList();


		}

		/// <summary>
		/// One Role is produced per row, so a menu item allowed for several roles appears once per
		/// role.
		/// </summary>
		public static List<Role> GetMenuRoles(IUnitOfWork uow) {
			var query = new List<KeyValuePair<string, object>>();
			return uow.QueryAsDataset("PortalMenuRoles.aspx", query.ToArray()).Tables[0].AsEnumerable().Select(
				r => new Role() {
					MenuItemCode = r["Code"].ToString(),
					RoleName = r["Name"].ToString()
				}
				).ToList();
		}

		/// <summary>
		/// Access is granted when availableAll is "Y" in any case, when the user holds the
		/// super-user role, or when any role name assigned to itemCode matches a user role exactly.
		/// An item with no role rows is hidden unless it is available to all.
		/// </summary>
		public static bool HasRole(string itemCode, List<Role> allMenuRoles, List<string> userRoles, string availableAll) {
			if (availableAll.ToUpper() == "Y")
				return true;
			if (userRoles.Contains(PortalUtility.SuperUserRole))
				return true;
			var hasRole = false;
			var filteredRoles = allMenuRoles.Where(x => x.MenuItemCode == itemCode);
			if (filteredRoles != null && filteredRoles.Count() > 0) {
				var match = filteredRoles.Select(x => x.RoleName).Intersect(userRoles);
				if (match != null && match.Count() > 0) {
					hasRole = match.Intersect(userRoles).Count() > 0;
				}
			}

			return hasRole;
		}

		/// <summary>
		/// Returns null both when no entry matches and when several do, logging which case
		/// occurred.
		/// </summary>
		public static IMenuItem FindMenuEntry(List<IMenuItem> menu, string menuEntryId, bool flattenMenu = true) {
			var fMenu = menu;
			if (flattenMenu) {
				fMenu = FlattenMenu(menu);
			}
			var match = fMenu.Where(x => x.Code == menuEntryId);

			if (match == null || !match.Any()) {
				_log.DebugFormat("Menu entry '{0}' not found in menu.", menuEntryId);

				return null;
			}

			if (match.Count() > 1) {
				_log.DebugFormat("Multiple entries found for menu entry '{0}' in menu.", menuEntryId);

				return null;
			}

			return match.FirstOrDefault();
		}

		public static string GetFullUrl(IMenuItem menuEntry) {
			var fullUrl = menuEntry.Href;

			if (!RegexUtility.CheckForHttp(fullUrl)) {
				if (fullUrl.StartsWith("/"))
					fullUrl = fullUrl.Substring(1);

				fullUrl = menuEntry.BaseUrl + fullUrl;
			}

			return fullUrl;
		}

		/// <summary>
		/// Walks Parent codes upward and returns the nearest parent first. For C under B under A,
		/// the result is [B, A]. The walk stops at a blank Parent, at a parent code not found in
		/// the menu, or at the iteration cap, which is logged and returns whatever was collected.
		/// </summary>
		public static List<IMenuItem> GetParents(List<IMenuItem> menu, IMenuItem menuEntry, bool flattenMenu = true) {
			var parents = new List<IMenuItem>();

			if (menu == null || !menu.Any() || menuEntry == null || string.IsNullOrEmpty(menuEntry.Parent))
				return parents;

			var fMenu = menu;
			if (flattenMenu) {
				fMenu = FlattenMenu(menu);
			}

			var rootReached = false;
			var counter = 0;
			var maxIterations = Convert.ToInt32(ConfigurationManager.AppSettings["MaxLoopIterations"] ?? "1000");
			var currentMenuEntry = menuEntry;
			do {
				if (currentMenuEntry != null && !string.IsNullOrWhiteSpace(currentMenuEntry.Parent)) {
					var parent = fMenu.Where(x => x.Code == currentMenuEntry.Parent).FirstOrDefault();
					if (parent != null) {
						parents.Add(parent);
					}

					currentMenuEntry = parent;
				}
				else {
					rootReached = true;
				}

				counter++;

				if (counter > maxIterations) {
					_log.ErrorFormat("Error retrieving parents for menu entry '{0}'. Infinite loop detected (max. loop iterations exceeded).", menuEntry.Code);

					rootReached = true;
				}

			} while (rootReached == false);

			return parents;
		}

		/// <summary>
		/// Depth-first, with each item placed before its descendants. For a tree A containing B and
		/// C, where B contains D, the result is [A,B,D,C].
		/// </summary>
		public static List<IMenuItem> FlattenMenu(List<IMenuItem> menu) {
			var flatMenu = new List<IMenuItem>();
			foreach (var menuItem in menu) {
				flatMenu.Add(menuItem);
				if (menuItem.Children != null && menuItem.Children.Any()) {
					var subitems = FlattenMenu(menuItem.Children);
					if (subitems != null && subitems.Any()) {
						flatMenu.AddRange(subitems);
					}
				}
			}

			return flatMenu;
		}
	}
}
