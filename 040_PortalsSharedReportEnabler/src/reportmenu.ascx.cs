/*
 * Builds a role-filtered report menu as a web user control. On the first, non-postback request it
 * clears a stale "page" cookie. When a user is authenticated, it appends the portal application ID
 * and locale to the data source URI and loads the returned XML into a DataSet. It then removes the
 * rows the user's roles may not see and groups what is left into category items, each with child
 * links, which it binds to the repeater. While the repeater binds, each item's extra attributes
 * are copied onto its hyperlink, and the visible query and display names are saved to session
 * state.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI.WebControls;
using System.Xml;
using B1ClientEnabler.Core;
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UI;
using Portals.Shared.Locale;
using Portals.Shared.ReportEnabler.Configuration;
using MenuItem = B1WebClientAPI.MVC.Models.MenuItem;
using MenuCategoryComparer = B1WebClientAPI.MVC.Models.MenuCategoryComparer;
using MenuItemComparer = B1WebClientAPI.MVC.Models.MenuItemComparer;

namespace Portals.Shared.ReportEnabler
{
    public class reportmenu : System.Web.UI.UserControl
    {
        public enum MenuType { NavBar, UnorderedList };

        /// <summary>
        /// Defaults to NavBar; set from markup or code through the Menu property.
        /// </summary>
        private MenuType _menutype = MenuType.NavBar;
        public MenuType Menu
        {
            get { return _menutype; }
            set { _menutype = value; }
        }

        /// <summary>
        /// Chooses the CSS class for each category: hdnItemCssShow.Text when true, hdnItemCss.Text
        /// otherwise.
        /// </summary>
        private bool _expandMenu = false;
        public bool ExpandAll
        {
            get { return _expandMenu; }
            set { _expandMenu = value; }
        }

        /// <summary>
        /// Set in Page_Load and read by Bind and FilterMenuData, which needs its Roles.
        /// </summary>
        B1AuthenticationResultData currentUser;
        B1LicenseResultData license;

        protected Repeater categoryRepeater;
        /// <summary>
        /// The Text of these literals holds CSS class names, not page content.
        /// </summary>
        protected Literal hdnGroupCss;
        protected Literal hdnItemCss;
        protected Literal hdnItemCssShow;
        /// <summary>
        /// Its URI gets query parameters appended in Bind, and its Data is read as an XML string.
        /// </summary>
        protected B1DataSource qpMenuData;

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected void Page_Load(object sender, EventArgs e)
        {
            currentUser = B1AuthenticationResultData.CurrentAuthenticationResultData;
            license = B1LicenseResultData.CurrentB1LicenseResultData;

            // The cookie check runs only on the first request, not on postbacks.
            if (!Page.IsPostBack)
            {
                InitMenuCookies();
            }

            // Bind is skipped for anonymous requests because filtering reads currentUser.Roles.
            if (currentUser != null)
            {
                Bind();
            }
        }

        /// <summary>
        /// Runs once per repeater item. A query link (hlItemText) takes precedence over a category
        /// link (hlCategory), and every key in the item's Attributes is copied onto whichever link
        /// was found.
        /// </summary>
        protected void MenuItemDatabound(Object sender, RepeaterItemEventArgs e)
        {
            // use this to add custom attributes

            HyperLink categoryHL = e.Item.FindControl("hlCategory") as HyperLink;
            HyperLink queryHL = e.Item.FindControl("hlItemText") as HyperLink;
            MenuItem menuItem = e.Item.DataItem as MenuItem;

            if (queryHL != null)
            {
                // add only for query links
                foreach (String key in menuItem.Attributes.Keys)
                {
                    queryHL.Attributes.Add(key, menuItem.Attributes[key]);
                }
            }
            else if (categoryHL != null)
            {
                // add only for modify links
                foreach (String key in menuItem.Attributes.Keys)
                {
                    categoryHL.Attributes.Add(key, menuItem.Attributes[key]);
                }
            }
        }

        private void Bind()
        {

            string applicationID = Config.Instance.ApplicationID;
            string currentLocale = LocaleHelper.CurrentCulture.Name;

            // The parameters are appended to whatever URI the control holds when Bind runs, for
            // example "&PortalApp=App1&Locale=en-US".
            qpMenuData.URI
                = qpMenuData.URI
                    + "&PortalApp=" + applicationID
                    + "&Locale=" + currentLocale;

            // DataBind fills Data with the XML text, which is parsed into a DataSet; only
            // Tables[0] is used afterwards.
            qpMenuData.DataBind();
            DataSet dsMenu = new DataSet();
            XmlReader xreader = new XmlTextReader(new StringReader(qpMenuData.Data));
            dsMenu.ReadXml(xreader);

            // if currentUser isn't set, set the field.  seems to happen when the session
            // cache drops, and we can still be logged in.
            if (currentUser == null)
            {
                currentUser = B1AuthenticationResultData.CurrentAuthenticationResultData;
            }

            // first of all, filter out the stuff the user may not see in the menu - filtering via the xml was impossible, so we do it here

            CreateUnorderedList(dsMenu);

            // The repeater is shown only after a successful bind.
            categoryRepeater.Visible = true;
        }

        private void InitMenuCookies()
        {
            // check if page exists on client, if not clear cookie
            foreach (var key in Request.Cookies.Keys)
            {
                if (key.ToString() == "page")
                {
                    HttpCookie menuCookie = Request.Cookies[key.ToString()];
                    String[] cookieValues = menuCookie.Value.Split('|');

                    // A value with no "|" separator, such as "Sales", splits into one part and is
                    // treated as invalid.
                    if (cookieValues.Length < 2)
                    {
                        // clear invalid cookie
                        menuCookie.Value = "";
                        Response.Cookies.Set(menuCookie);
                        return;
                    }

                    String category = cookieValues[0];
                    String url = cookieValues[1];

                    if (Request.Url.AbsoluteUri != url)
                    {
                        // clear out cookie values if page does not match cookie
                        menuCookie.Value = "";
                        Response.Cookies.Set(menuCookie);
                        return;
                    }
                }
            }
        }

        // helper method
        private void CreateUnorderedList(DataSet menuLinksDataSet)
        {
            // Filtering runs before grouping, so a category appears only if at least one of its
            // rows survives.
            FilterMenuData(currentUser, menuLinksDataSet.Tables[0]);

            List<MenuItem> divList = new List<MenuItem>();

            // add a list for each categoryName
            foreach (MenuItem cat in menuLinksDataSet.Tables[0].AsEnumerable()
                .Select(r => new MenuItem
                {
                    Text = r["CategoryName"].ToString(),
                    AddMenuAttribute = new KeyValuePair<string, string>("onclick", "ExpandCategory(this);"),
                    Target = "",
                    CssClass = ExpandAll ? hdnItemCssShow.Text : hdnItemCss.Text,
                    CategoryName = r["CategoryName"].ToString(),
                    NavigateUrl = ""
                }).Distinct(new MenuCategoryComparer()))
            {
                // Each row of the category becomes a link, and MenuItemComparer removes duplicates
                // among them.
                List<MenuItem> listItemList = menuLinksDataSet.Tables[0].AsEnumerable()
                    .Where(l => l["CategoryName"].ToString() == cat.CategoryName)
                    .Select(l => new MenuItem
                    {
                        Text = l["DisplayName"].ToString(),
                        AddMenuAttribute = new KeyValuePair<string, string>("onclick", "SetSelectedItem(this);"),
                        Target = GetTarget(l),
                        CategoryName = cat.CategoryName,
                        NavigateUrl = GetUrl(l)
                    }).Distinct(new MenuItemComparer()).ToList();

                // Categories are kept in the order in which Distinct first meets them in the
                // table.
                cat.Children = listItemList;

                divList.Add(cat);
            }

            // The repeater receives only the categories; their links travel in each item's
            // Children.
            categoryRepeater.DataSource = divList;
            categoryRepeater.DataBind();
        }

        /// <summary>
        /// Only display type "S" rows get a target; all other types get an empty string. For an
        /// external "iframe" row, the returned value is the same externalpage.aspx path that GetUrl
        /// builds.
        /// </summary>
        private string GetTarget(DataRow r)
        {
            string displayType = r["U_DisplayType"].ToString();
            string pageName = r["U_URL"].ToString();
            string openNew = r["U_OpenNew"].ToString();

            // we need to distinguish between old reports and new reports

            // it's an old report
            if (string.Equals(displayType, "S", StringComparison.Ordinal))
            {
                // Local pages use U_OpenNew unchanged as the target.
                if (IsLocalPath(pageName))
                {
                    return openNew;
                }
                if (string.Equals(openNew, "iframe", StringComparison.Ordinal))
                {
                    //below portal page document viewer "externalpage.aspx"

                    return ("~/docviewers/externalpage.aspx?URL=" + HttpUtility.UrlEncode(pageName));
                }
                return openNew;
            }
            return string.Empty;
        }

        /// <summary>
        /// Display type "S" rows link to a page directly: a local path becomes "~/" plus U_URL, an
        /// external "iframe" page goes through externalpage.aspx, and any other URL is returned as
        /// it is. Every other type opens the reporting viewer.
        /// </summary>
        private string GetUrl(DataRow r)
        {
            var categoryName = r["CategoryName"].ToString();
            var queryName = r["QueryName"].ToString();
            var secondsToCache = r["U_SecondsToCache"].ToString();
            var queryID = r["QueryID"].ToString();
            var displayType = r["U_DisplayType"].ToString();
            var displayName = r["DisplayName"].ToString();
            var defaultView = r["U_DefaultView"].ToString();
            var pageName = r["U_URL"].ToString();
            var openNew = r["U_OpenNew"].ToString();
            var menuID = r["MenuID"].ToString();
            var system = r["U_System"].ToString();

            // we need to distinguish between old reports and new reports

            // it's an old report
            if (string.Equals(displayType, "S", StringComparison.Ordinal))
            {
                if (IsLocalPath(pageName))
                {
                    return "~/" + pageName;
                }
                if (string.Equals(openNew, "iframe", StringComparison.Ordinal))
                {
                    //below portal page document viewer "externalpage.aspx"

                    return ("~/docviewers/externalpage.aspx?URL=" + HttpUtility.UrlEncode(pageName));
                }
                return pageName;
            }

            string urlparam = "";
            string newUrl = "";

            // Query and display names are URL-encoded but the cache time and menu ID are not; a
            // space in "Sales Q" becomes "Sales+Q".
            urlparam = string.Format("b1datauri=/query/{0}.aspx?format=dataset&b1cachetime={1}&name={2}&menuid={3}",
                new object[] { HttpUtility.UrlEncode(queryName), secondsToCache, HttpUtility.UrlEncode(displayName), menuID });

            // With TYPE "G", QUERY "12", no default view and system "1", this yields
            // "~/reporting/viewer.aspx?TYPE=G&QUERY=12&b1datauri=/query/Sales+Q.aspx?format=dataset&b1cachetime=60&name=Sales&menuid=3&SYSLEV=1".
            newUrl = "~/reporting/viewer.aspx?TYPE=" + displayType + "&QUERY=" + queryID + "&" + urlparam;

            if (!string.IsNullOrEmpty(defaultView))
            {
                // The view parameter is added only when U_DefaultView is non-empty.
                newUrl += string.Format("&view={0}", defaultView);
            }

            newUrl += "&SYSLEV=" + system;
            return newUrl;
        }

        // tests if the URL points to local resource
        private static bool IsLocalPath(string p)
        {
            // Any http, https or ftp URL with a dotted host counts as external, whatever its
            // letter case.
            Regex absoluteUrlRegex = new Regex(@"(((http|https|ftp)+\:\/\/)[_.a-z0-9-]+\.[a-z0-9\/_:@=.+?,##%&~-]*[^.|\'|\# |!|\(|?|,| |>|<|;|\)])", RegexOptions.IgnoreCase);

            if (absoluteUrlRegex.IsMatch(p))
                return false; // external

            // Anything that is not a well-formed absolute URI, such as "reports/a.aspx", is
            // treated as relative and therefore local.
            if (!Uri.IsWellFormedUriString(p, UriKind.Absolute))
                return true; // relative (hopefully not a Mailto url, but that doesnt matter for link navigations)

            Uri abUri = new Uri(p);

            if (abUri.IsFile)
                return true; // local windows path
            else
                return false; // external
        }

        /// <summary>
        /// Returns true if the user has the super role or if strValue matches an element without
        /// regard to case. The super-role check sits inside the loop, so an empty arrayB returns
        /// false even for a super user. A blank strValue never matches, and strValue is compared
        /// untrimmed, so " Sales" does not equal "Sales".
        /// </summary>
        public static bool TestForIntersection(string strValue, string[] arrayB)
        {
            for (int i = 0; i < arrayB.Length; i++)
            {
                // super roles have access to everything
                if (CurrentUserHasSuperRole())
                    return true;

                // ToUpper on both sides makes "sales" match "SALES".
                if ((strValue.Trim() != "") && (strValue.ToUpper() == (arrayB[i]).ToString().ToUpper()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Keeps a row if its U_AvailableAll column exists and equals "Y" in any letter case, or if
        /// its U_ROLENAME passes TestForIntersection against the user's roles. All other rows are
        /// removed from the table in place.
        /// </summary>
        private void FilterMenuData(B1AuthenticationResultData currentUser, DataTable menuTable)
        {
            //http://stackoverflow.com/questions/2340685/removing-rows-with-datatable-based-on-two-criteria
            //http://stackoverflow.com/questions/1045471/datatable-what-is-the-syntax-for-selecting-all-the-rows-where-a-column-is-not-n
            //http://stackoverflow.com/questions/18537193/c-sharp-linq-select-multiple-columns

            List<DataRow> rowsToDelete = new List<DataRow>();

            // Rows are only collected here, because removing them inside this loop would change
            // the collection being enumerated.
            foreach (DataRow r in menuTable.Rows)
            {

                /* Pseudo:
                * 
                * If a certain Row's column="Y", don't remove it.
                * If a certain Row's column does not intersect with an array in C#, remove it.
                */

                if (!(r.Table.Columns.Contains("U_AvailableAll") ? r["U_AvailableAll"].ToString().ToUpper() == "Y" : false)
                    && !TestForIntersection(r["U_ROLENAME"].ToString(), currentUser.Roles))
                {
                    rowsToDelete.Add(r);
                }
            }

            foreach (DataRow r in rowsToDelete)
            {
                menuTable.Rows.Remove(r);
            }

            // additionally store query and name values to session so we can compare to see which ones have weights
            // then we'll display in green the ones with weights on the main page report.
            string[] queryArray = new string[menuTable.Rows.Count];
            string[] nameArray = new string[menuTable.Rows.Count];
            int i = 0;
            foreach (DataRow r in menuTable.Rows)
            {
                nameArray[i] = r["DisplayName"].ToString();
                queryArray[i] = r["QueryName"].ToString();
                i++;
            }
            Session["Queries"] = queryArray;
            Session["Names"] = nameArray;
        }

        /// <summary>
        /// Compares each of the current user's roles with Config.Instance.SuperUserRole, ignoring
        /// case. It throws instead of returning false when no authentication data exists, so
        /// callers such as TestForIntersection need a logged-in user.
        /// </summary>
        public static bool CurrentUserHasSuperRole()
        {
            if (B1AuthenticationResultData.CurrentAuthenticationResultData == null)
            {
                throw new Exception("No user logged in!");
            }

            foreach (string s in B1AuthenticationResultData.CurrentAuthenticationResultData.Roles)
            {
                if (s.ToUpper() == Config.Instance.SuperUserRole.ToUpper())
                {
                    return true;
                }
            }

            return false;
        }

    }

}
