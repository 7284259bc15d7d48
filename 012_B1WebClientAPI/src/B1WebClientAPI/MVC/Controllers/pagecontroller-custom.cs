/*
 * Serves the portal's navigation pieces: the sales-user link panel, the role-filtered report menu,
 * login and default redirects, a 404 view, and a post that records the client's touch support and
 * screen size in session state. For the menu, a locale-specific query runs, rows the current
 * user's roles do not reach are removed, the remaining rows are grouped by category, and each row
 * becomes a link whose URL and target come from its display-type and URL columns. Role checks read
 * the controller's authentication data, but the super-role check reads the static current
 * authentication data and throws when it is unset. A companion extension class lets any controller
 * render through a shared host view, passing the intended view name in the view bag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
using System.Web.UI.HtmlControls;
using B1ClientEnabler.Core.Data;
using B1WebClientAPI.DAL;
using B1WebClientAPI.MVC.Models;
using System.Data;

namespace B1WebClientAPI.MVC.Controllers
{
	public partial class PageController
	{
        /// <summary>
        /// Builds the flags the sales links partial uses to show or hide each link; every flag is
        /// false when AuthData is null, since the role helpers return false for a null user.
        /// </summary>
        [B1Authorize]
        public ActionResult GetSalesUserLinks()
        {
            var getData = new
			{
				IsDashboardUser = HasDashboardRole(AuthData),
				IsSalesUser = HasSalesUserRole(AuthData)
			};

            B1AuthorizeAttribute obj = new B1AuthorizeAttribute();
            // A user counts as a sales user only when licensed and holding one of the sales roles;
            // the create-order and create-quote links also need their configuration switch on.
            Boolean isLicensedSalesUser = (obj.IsLicensedSalesUser(AuthData) && (getData.IsSalesUser));
            Boolean isLicensedDeliveryUser = HasDeliveryRole(AuthData);

            // Signature capture needs a sales licence but not a sales role: it also needs the
            // portal switch and the Delivery role.
            var result = new
			{
				IsSalesUser = isLicensedSalesUser,
				IsDashboardUser = getData.IsDashboardUser,

                AllowCreateOrder = EPOrderPadConfig.AllowCreatingOrders && isLicensedSalesUser,
                AllowCreateQuote = EPOrderPadConfig.AllowCreatingQuotes && isLicensedSalesUser,
                EPOrderPadVersion = EPOrderPadConfig.UseOrderPad10,
				AllowCollectionSignature = (obj.IsLicensedSalesUser(AuthData) && PortalConfig.EnableSignatureCapture) && isLicensedDeliveryUser
			};
            return PartialView("_SalesUserLinks", result);
        }

        /// <summary>
        /// Passes the requested path to the Web Forms login page by appending the raw URL, so a
        /// request for "/Page/Login?x=1" redirects to "~/login/login.aspx/Page/Login?x=1".
        /// </summary>
        public ActionResult Login()
        {
            string ap = string.Empty;

            if (!string.IsNullOrEmpty(Request.RawUrl)) ap = Request.RawUrl;

            return new RedirectResult(string.Format("~/login/login.aspx{0}", string.IsNullOrEmpty(ap) ? string.Empty : ap));
        }

        public ActionResult Default()
        {
            return new RedirectResult("~/Default.aspx");
        }

        public ActionResult Error404()
        {
            return View("404", new { userData = AuthData });
        }

        /// <summary>
        /// Returns the report menu as a two-level tree of category headers and their links;
        /// expandAll decides whether headers start visible or carry the hide class.
        /// </summary>
        [B1Authorize]
        public ActionResult GetMenu(bool expandAll = true)
        {
            var reportMenu = new ReportMenu()
            {
                ExpandAll = expandAll
            };
            var queryParameters = new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("PortalApp", "ZQP"),
                                                                           new KeyValuePair<string, object>("Locale", System.Threading.Thread.CurrentThread.CurrentUICulture.Name),
                                                                            };
            // Only the first table of the returned data set is used; FilterMenuData removes rows
            // from it in place before grouping.
            DataSet menuItems = UOW.QueryAsDataset("_QPT_MENUS_LOCALE.aspx", queryParameters.ToArray());
            FilterMenuData(AuthData, menuItems.Tables[0]);

            var orderedResult = new List<MenuItem>();
            // Each distinct category becomes a group header, headed with the category's name;
            // MenuCategoryComparer decides which rows count as the same category.
            foreach (var cat in menuItems.Tables[0].AsEnumerable().Select(r => new MenuItem
            {
                Text = GetLocalizedMetaString(r["CategoryName"].ToString()),
                AddMenuAttribute = new KeyValuePair<string, string>("onclick", "ExpandCategory(this);"),
                Target = "",
                CssClass = expandAll ? "grouplink" : "grouplink hide",
                CategoryName = r["CategoryName"].ToString(),
                NavigateUrl = ""
            }).Distinct(new MenuCategoryComparer()))
            {
                // Rows are matched to a header by exact, case-sensitive category name, and
                // MenuItemComparer then drops rows it treats as duplicate links.
                var categoryItems = menuItems.Tables[0].AsEnumerable().Where(l => l["CategoryName"].ToString() == cat.CategoryName).Select(l => new MenuItem
                {
                    Text = GetLocalizedMetaString(l["DisplayName"].ToString()),
                    AddMenuAttribute = new KeyValuePair<string, string>("onclick", "SetSelectedItem(this);"),
                    Target = GetTarget(l),
                    CategoryName = cat.CategoryName,
                    NavigateUrl = GetUrl(l)
                }).Distinct(new MenuItemComparer()).ToList();
                cat.Children = categoryItems;
                // Categories appear in the order their first row appears in the filtered table,
                // because Distinct keeps first occurrences in order.
                orderedResult.Add(cat);
            }

            reportMenu.Items = orderedResult;

            return PartialView("_ReportMenu", reportMenu);
        }

		/// <summary>
		/// Records what the browser reports about itself; omitted sizes fall back to int.MaxValue,
		/// matching the property getters' default.
		/// </summary>
		[HttpPost]
        public ActionResult SetClientDetails(bool touch = false, int width = int.MaxValue, int height = int.MaxValue)
        {
            IsTouchEnabledClient = touch;
            ClientScreenWidth = width;
            ClientScreenHeight = height;

            return new JsonResult { Data = "Client Details Set." };
        }

        #region Properties

        /// <summary>
        /// The getter never returns null: a missing or non-boolean session value reads as false, so
        /// setting null behaves like setting false.
        /// </summary>
        public bool? IsTouchEnabledClient
        {
            get { return Session[CLIENT_TOUCH_ENABLED] as bool? ?? false; }
            set { Session[CLIENT_TOUCH_ENABLED] = value; }
        }

        /// <summary>
        /// A missing or non-integer session value reads as int.MaxValue, so callers treat an
        /// unknown width as unlimited; the height property follows the same rule.
        /// </summary>
        public int? ClientScreenWidth
        {
            get { return Session[CLIENT_SCREEN_WIDTH] as int? ?? int.MaxValue; }
            set { Session[CLIENT_SCREEN_WIDTH] = value; }
        }

        public int? ClientScreenHeight
        {
            get { return Session[CLIENT_SCREEN_HEIGHT] as int? ?? int.MaxValue; }
            set { Session[CLIENT_SCREEN_HEIGHT] = value; }
        }

        #endregion
        
        #region Helper Methods

        /// <summary>
        /// Chooses the link target for a menu row; only display type "S" rows get one, all other
        /// rows get an empty target.
        /// </summary>
        private string GetTarget(DataRow r)
        {
            var dispType = r["U_DisplayType"].ToString();
            var url = r["U_URL"].ToString();
            var openNew = r["U_OpenNew"].ToString();

            if (String.Equals(dispType, "S", StringComparison.Ordinal))
            {
                if (IsLocalPath(url))
                {
                    return openNew;
                }
                // For an external URL marked "iframe" the target holds the same wrapper page
                // address that GetUrl returns for the link.
                if (String.Equals(openNew, "iframe", StringComparison.Ordinal))
                {
                    return "~/docviewers/externalpage.aspx?URL=" + HttpUtility.UrlEncode(url);
                }

                return openNew;
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds the link address: type "S" rows point to their stored URL, and all other rows
        /// point to the reporting viewer with the query details.
        /// </summary>
        private string GetUrl(DataRow r)
        {
            var category = r["CategoryName"].ToString();
            var queryName = r["QueryName"].ToString();
            var cacheTime = r["U_SecondsToCache"].ToString();
            var queryId = r["QueryID"].ToString();
            var dispType = r["U_DisplayType"].ToString();
            var dispName = r["DisplayName"].ToString();
            var defView = r["U_DefaultView"].ToString();
            var url = r["U_URL"].ToString();
            var openNew = r["U_OpenNew"].ToString();
            var menuId = r["MenuID"].ToString();
            var system = r["U_System"].ToString();


            if (String.Equals(dispType, "S", StringComparison.Ordinal))
            {
                // A local path is made application-relative, so "reports/a.aspx" becomes
                // "~/reports/a.aspx".
                if (IsLocalPath(url))
                {
                    return "~/" + url;
                }
                if (String.Equals(openNew, "iframe", StringComparison.Ordinal))
                {
                    return "~/docviewers/externalpage.aspx?URL=" + HttpUtility.UrlEncode(url);
                }
                return url;
            }
            
            var urlTemplate = "";
            // Example: type "G", query id 12, query name "Sales", cache 60, display name "Top
            // Items", menu 5, system "1" gives
            // "~/reporting/viewer.aspx?TYPE=G&QUERY=12&b1datauri=/query/Sales.aspx?format=dataset&b1cachetime=60&name=Top+Items&menuid=5&SYSLEV=1".
            var b1DataUri = string.Format("b1datauri=/query/{0}.aspx?format=dataset&b1cachetime={1}&name={2}&menuid={3}", HttpUtility.UrlEncode(queryName), cacheTime, HttpUtility.UrlEncode(dispName), menuId);
            urlTemplate = "~/reporting/viewer.aspx?TYPE=" + dispType + "&QUERY=" + queryId + "&" + b1DataUri;

            // The view parameter is added only when a default view is set; SYSLEV is always added,
            // even when empty.
            if (!string.IsNullOrEmpty(defView))
                urlTemplate += string.Format("&view={0}", defView);

            urlTemplate += "&SYSLEV="+system;
            return urlTemplate;
        }

        /// <summary>
        /// Decides whether a stored URL should be served from this application.
        /// </summary>
        private static bool IsLocalPath(string url)
        {
            Regex absoluteUrlRegex = new Regex(
                @"(((http|https|ftp)+\:\/\/)[&#95;.a-z0-9-]+\.[a-z0-9\/&#95;:@=.+?,##%&~-]*" +
                "[^.|\\'|\\# |!|\\(|?|,| |>|<|;|\\)])",
                RegexOptions.IgnoreCase);

            if (absoluteUrlRegex.IsMatch(url)) return false;

            // Anything that does not parse as an absolute URI, such as "reports/a.aspx", is
            // treated as local; an absolute URI counts as local only when it is a file URI.
            if (!Uri.IsWellFormedUriString(url, UriKind.Absolute)) return true;
            Uri parsedUri = new Uri(url);
            return parsedUri.IsFile;
        }

        /// <summary>
        /// Keeps a row when its U_AvailableAll column exists and holds "Y" in any case, or when its
        /// role name matches one of the user's roles.
        /// </summary>
        void FilterMenuData(B1AuthenticationResultData currentUser, DataTable myTable)
        {
            var removeRows = new List<DataRow>();
            foreach (System.Data.DataRow r in myTable.Rows)
            {
                var exists = myTable.Columns.Contains("U_AvailableAll") ? r["U_AvailableAll"].ToString().ToUpper() == "Y" : false;
                if (!exists)
                    if (!TestForIntersection(r["U_ROLENAME"].ToString(), currentUser.Roles))
                        removeRows.Add(r);
            }
            // Rows are collected first and removed afterwards because removing from Rows while
            // enumerating it throws.
            foreach (System.Data.DataRow r in removeRows)
                myTable.Rows.Remove(r);
        }

        /// <summary>
        /// The role comparison ignores case, and a blank role name never matches; the SUPER check
        /// runs inside the loop, so it only happens when arrayB has at least one entry.
        /// </summary>
        bool TestForIntersection(string strValue,  string[] arrayB)
        {
            for (int i = 0; i < arrayB.Length; i++)
            {
                if (this.CurrentUserHasSuperRole()) return true;
                if ((strValue.Trim() != "") && (strValue.ToUpper() == arrayB[i].ToUpper())) return true;
            }
            return false;
        }

        /// <summary>
        /// Throws when no user is logged in; otherwise true when any role equals SUPER, ignoring
        /// case.
        /// </summary>
        bool CurrentUserHasSuperRole()
        {
            if (B1AuthenticationResultData.CurrentAuthenticationResultData == null)
                throw new Exception("No user logged in!");

            foreach (var role in B1AuthenticationResultData.CurrentAuthenticationResultData.Roles)
            {
                if (role.ToUpper() == "SUPER") return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike TestForIntersection, this check and the two below compare role names exactly,
        /// with case.
        /// </summary>
        private Boolean HasDashboardRole(B1AuthenticationResultData currentUser)
        {
            if (currentUser != null)
            {
                var dashBoardUser = currentUser.Roles.FirstOrDefault(x => x == "Dashboard");
                if ((dashBoardUser) != null) return true;
            }
            return false;
        }

        private Boolean HasSalesUserRole(B1AuthenticationResultData currentUser)
        {
            if (currentUser != null)
            {
                // Any one of the three sales role names is enough.
                var salesUser = currentUser.Roles.FirstOrDefault(x => x == "Sales User" || x == "Sales Manager" || x == "Sales Exec");
                if ((salesUser) != null) return true;
            }
            return false;
        }

        private Boolean HasDeliveryRole(B1AuthenticationResultData currentUser)
        {
            if (currentUser != null)
            {
                var deliveryUser = currentUser.Roles.FirstOrDefault(x => x == "Delivery");
                if ((deliveryUser) != null) return true;
            }
            return false;
        }

        #endregion
        
    }
}

namespace B1WebClientAPI.MVC.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Web.UI.HtmlControls;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using System.Web.Mvc;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using B1ClientEnabler.Core.Data;

    using B1WebClientAPI.DAL;
    using B1WebClientAPI.MVC.Models;
    


    #region Helper Methods

    /// <summary>
    /// Lets a controller render through the shared "RazorView" or "ExpenseView" host view instead
    /// of a view found by its own name.
    /// </summary>
    public static class ControllerExtensions
    {

        public static ViewResult RazorView(this Controller controller)
        {
            return RazorView(controller, null, null);
        }

        public static ViewResult RazorView(this Controller controller, object model)
        {
            return RazorView(controller, null, model);
        }

        public static ViewResult RazorView(this Controller controller, string viewName)
        {
            return RazorView(controller, viewName, null);
        }

        /// <summary>
        /// A null model leaves any model already in ViewData in place instead of clearing it.
        /// </summary>
        public static ViewResult RazorView(this Controller controller, string viewName, object model)
        {
            if (model != null)
                controller.ViewData.Model = model;

            controller.ViewBag._ViewName = GetViewName(controller, viewName);

            // The host view is expected to render the view named in ViewBag._ViewName, and it
            // receives the controller's ViewData and TempData.
            return new ViewResult { ViewName = "RazorView", ViewData = controller.ViewData, TempData = controller.TempData };
        }


        public static ViewResult ExpenseView(this Controller controller)
        {
            return ExpenseView(controller, null, null);
        }

        public static ViewResult ExpenseView(this Controller controller, object model)
        {
            return ExpenseView(controller, null, model);
        }

        public static ViewResult ExpenseView(this Controller controller, string viewName)
        {
            return ExpenseView(controller, viewName, null);
        }

        public static ViewResult ExpenseView(this Controller controller, string viewName, object model)
        {
            if (model != null)
                controller.ViewData.Model = model;

            controller.ViewBag._ViewName = GetViewName(controller, viewName);

            return new ViewResult { ViewName = "ExpenseView", ViewData = controller.ViewData, TempData = controller.TempData };
        }


        /// <summary>
        /// With no view name, the current route's action name is used; GetRequiredString throws
        /// when the route has no action value.
        /// </summary>
        private static string GetViewName(Controller controller, string viewName)
        {
            if (String.IsNullOrEmpty(viewName))
            {
                return controller.RouteData.GetRequiredString("action");
            }

            return viewName;
        }
    }

    #endregion

}
