/*
 * Builds a role-filtered, nested navigation menu from the rows that the PortalMenu.aspx query
 * returns, and caches the reports the current user may open. GetMenu picks the top-level rows and
 * filters them. GenerateMenu and GetChildren then call each other to rewrite URL ports, attach the
 * permitted children and prune empty branches at every depth. Roles and reports are cached lazily
 * on the instance until Reset clears them. GetReports also writes parallel arrays of query names,
 * display names and IDs into the session.
 */
using B1ClientEnabler.Core.Data;
using B1WebClientAPI.DAL;
using Newtonsoft.Json;
using Portals.Shared.Locale;
using Portals.Shared.Models;
using Portals.Shared.Utility;
using Portals.Shared.Utility.Configuration;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

namespace Portals.Shared.Menu
{
    public class BaseMenuManager : IMenuManager
    {
        protected readonly IUnitOfWork _uow;
        protected readonly log4net.ILog _log;

        /// <summary>
        /// Loaded on the first HasRole call and reused until Reset sets it back to null.
        /// </summary>
        protected List<Role> _allRoles;
        /// <summary>
        /// Holds every report from MenuHelper.GetReports, not only the ones the user may see; the
        /// session arrays carry the user's subset.
        /// </summary>
        protected List<Report> _allReports;
        protected Dictionary<string, List<string>> _storeCollections;

        protected HttpSessionStateBase _session;

        public BaseMenuManager(IUnitOfWork uow, log4net.ILog log, HttpSessionStateBase session)
        {
            _uow = uow;
            _log = log;
            _session = session;
            // Fills the report cache and session arrays at construction, so FindReport usually
            // finds a populated list.
            GetReports();
        }

        public virtual Report FindReport(string id)
        {
            // A missed id triggers a reload, but GetReports does nothing while the cache and both
            // session keys exist, so the second Find can still return null.
            if (_allReports == null || _allReports.Find(x => x.ID == id) == null)
            {
                GetReports();
            }

            return _allReports.Find(x => x.ID == id);
        }

        public virtual List<IMenuItem> GetMenu(string menuType, B1AuthenticationResultData authData)
        {
            var queryParams = QueryMapper.MapToQueryParametersFrom(new
            {
                ApplicationId = PortalUtility.ApplicationId,
                MenuType = menuType,
                Language = LocaleHelper.CurrentCulture.Name,
                OwnerGUID = authData.B1WebID
            });

            _log.Debug(string.Format("Menu/GetMenu: Fetching menu details for menu code {0}.", menuType));
            var data = _uow.QueryAsDataset("PortalMenu.aspx", queryParams.ToArray()).Tables[0];
            // Top-level items are rows with a blank U_ParentEntry; children are matched later by
            // parent Code.
            var mainParents = data.AsEnumerable()
                .Where(r => string.IsNullOrWhiteSpace(r["U_ParentEntry"].ToString()))
                .Select(r => (IMenuItem)MenuHelper.NewMenuItemFromRow(r))
                .ToList()
                .SortByPreviousSibling()
                .Where(x => HasRole(x.Key, authData.Roles.ToList(), x.AvailableAll) && x.Type != "Collection" || x.IsCategory() || x.Type == "Category" ||
                  (x.Type == "Collection" && CollectionAssigned(x.Key, authData)))
                .ToList();

            var menu = GenerateMenu(mainParents, data, authData);
            _log.Debug(string.Format("Menu/GetMenu JSON Response: {0}", JsonConvert.SerializeObject(menu)));
            return menu;
        }

        public virtual void Reset()
        {
            _allRoles = null;
            _allReports = null;
            _storeCollections = null;
        }

        protected virtual void FilterMenu(List<IMenuItem> menu)
        {
        }

        protected virtual List<IMenuItem> GenerateMenu(List<IMenuItem> parents, DataTable t, B1AuthenticationResultData authData)
        {
            string port = string.Empty;

            // Derived classes can remove items in place here before ports are rewritten and
            // children are loaded, at every level of the tree.
            FilterMenu(parents);

            dynamic config = ConfigUtility.GetPortalConfigFromContext();

            if (config.ApplicationId == "ZQP" && !config.SSOWSConfig.EnableSBIntegration)
            {
                // For application ZQP without SB integration, items of type "V" are hidden.
                parents = parents.Where(p => p.Type != "V").ToList();
            }

            if (config.PortType == "customPort" && !String.IsNullOrEmpty(config.CustomPort))
            {
                port = config.CustomPort;
            }

            // Loops over a copy so that removing p from parents inside the loop does not break the
            // enumeration.
            foreach (MenuItem p in parents.ToList())
            {
                UriBuilder url = new UriBuilder(p.BaseUrl);
                // Fetch port type from config
                var portType = config.PortType;
                if (!string.IsNullOrEmpty(portType) && portType != "defaultPort")
                {
                    // Any PortType other than empty or "defaultPort" forces a port. With
                    // "customPort" and CustomPort "8443" the URL gets :8443; otherwise -1 makes
                    // UriBuilder use the scheme's default port.
                    url.Port = !string.IsNullOrEmpty(port) ? Convert.ToInt32(port) : -1;
                    p.BaseUrl = url.Uri.AbsoluteUri;
                }

                _log.Debug(string.Format("Fetching Children for Parent Item {0}", p.DisplayName));
                // Recurses through GetChildren, so grandchildren are filtered and pruned before
                // this item's child count is checked.
                p.Children = GetChildren(p, t, authData);

                // Only an empty-string Href counts as no link, so an item with a null Href is
                // kept. A category whose children were all pruned is removed as well.
                if (p.Href == "" && p.Children.Count == 0)
                {
                    parents.Remove(p);
                }
            }

            return parents;
        }

        protected virtual List<IMenuItem> GetChildren(IMenuItem parent, DataTable t, B1AuthenticationResultData authData)
        {
            try
            {
                // Duplicates are removed before sorting. This filter lacks the top-level Type ==
                // "Category" clause and keeps categories only through IsCategory.
                var subMenu = (from r in t.AsEnumerable()
                               where r["U_ParentEntry"].ToString() == parent.Code
                               select (IMenuItem)MenuHelper.NewMenuItemFromRow(r)).ToList().RemoveDuplicates().ToList().SortByPreviousSibling().Where(x => HasRole(x.Key, authData.Roles.ToList(), x.AvailableAll) && x.Type != "Collection" ||
                (x.Type == "Collection" && CollectionAssigned(x.Key, authData)) || x.IsCategory())
                    .ToList();

                return GenerateMenu(subMenu, t, authData);
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Failed to process children for parent {0}", parent.DisplayName));
                // Logs which parent failed, then rethrows, so one bad subtree fails the whole
                // GetMenu call.
                throw ex;
            }
        }

        protected virtual bool HasRole(string itemCode, List<string> userRoles, string availableAll)
        {
            if (_allRoles == null)
            {
                _allRoles = MenuHelper.GetMenuRoles(_uow);
            }

            return MenuHelper.HasRole(itemCode, _allRoles, userRoles, availableAll);
        }

        protected virtual bool CollectionAssigned(string collection, B1AuthenticationResultData authData)
        {
            // In the base class no collection counts as assigned; derived classes override this to
            // show collection items.
            return false;
        }

        protected virtual void GetReports()
        {
            // Reloads when the cache is empty or the session lost Queries or Names, for example
            // after Reset or a new session.
            if (_allReports == null || _session["Queries"] == null || _session["Names"] == null)
            {

                var reports = MenuHelper.GetReports(_uow);
                var userReports = new List<Report>();
                var roles = MenuHelper.GetMenuRoles(_uow);

                if (B1AuthenticationResultData.CurrentAuthenticationResultData != null)
                {
                    var queryParams = QueryMapper.MapToQueryParametersFrom(new
                    {
                        ApplicationId = PortalUtility.ApplicationId,
                        MenuType = PortalUtility.MenuType,
                        Language = LocaleHelper.CurrentCulture.Name,
                        OwnerGUID = B1AuthenticationResultData.CurrentAuthenticationResultData.B1WebID
                    });

                    var menuResults = _uow.QueryAsDataset("PortalMenu.aspx", queryParams.ToArray()).Tables[0].AsEnumerable().Select(item => new { ID = item.Field<string>("U_LinkKey"), AvailableAll = item.Field<string>("U_AvailableAll"), IsActive = item.Field<string>("U_Active") });
                    List<string> userRoles = B1AuthenticationResultData.CurrentAuthenticationResultData.Roles.ToList();
                    // Keeps reports linked to an active ("Y") menu row that the user's roles
                    // allow, with Distinct so several matching menu rows add a report only once.
                    var currentUserReports = (from report in reports
                                              join menu in menuResults on report.ID equals menu.ID
                                              where HasRole(menu.ID, userRoles, menu.AvailableAll) && menu.IsActive == "Y"
                                              select report).Distinct().ToList();

                    userReports.AddRange(currentUserReports);
                }

                // The three arrays share one order, so index i in Queries, Names and MenuIDs
                // describes the same report. Without a current authentication result all three are
                // empty.
                _session["Queries"] = userReports.Select(x => x.QueryName).ToArray();
                _session["Names"] = userReports.Select(x => x.DisplayName).ToArray();
                _session["MenuIDs"] = userReports.Select(x => x.ID).ToArray();

                _allReports = reports;
            }
        }
    }
}
