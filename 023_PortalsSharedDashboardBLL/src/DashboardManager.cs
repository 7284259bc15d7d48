/*
 * Keeps process-wide static caches of dashboards, their role assignments, widgets and saved
 * layouts, and builds a per-user dashboard view from them. The static constructor calls
 * Initialize, which loads the dashboards with their roles, then the layouts, then the widgets
 * through a unit of work. Every query runs with caching turned off. GetDashboard reads these
 * caches, copies the chosen dashboard and widgets, picks the user's own layout or the dashboard's
 * default, and adds drill-down links using the portal menu. SaveLayout and SaveDefaultLayout write
 * layouts to a user-defined table and then update the same in-memory layout dictionary, so the
 * stored data and the cache stay in step without a reload. InitializeMenuManager must be called
 * before GetDashboard handles any widget that has a MenuLink parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Reflection;
using System.Configuration;
using log4net;
using Portals.Shared.Dashboard.DOL;
using B1WebClientAPI.DAL;
using B1ClientEnabler.Core.Data;
using B1Data = B1WebClientAPI.DAL.B1Data;
using B1Status = B1WebClientAPI.DAL.B1Status;
using welnoTra.BLL.Objects.Dashboard;
using AutoMapper;
using Portals.Shared.Utility;
using Portals.Shared.Menu;
using Portals.Shared.Breadcrumbs.Services;
using Portals.Shared.Dashboard.BLL;
using System.Web.Mvc;
using B1WebClientAPI.DAL.Caching;

namespace Portals.Shared.Dashboard.BLL
{
    public class DashboardManager
    {
        /// <summary>
        /// One logger for the whole class, named after the declaring type and shared by every
        /// static method.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string QUERY_CATEGORY = "Dashboards/";
        
        /// <summary>
        /// Backing field for Initialized. It is set to true only after all three loads finish
        /// without throwing.
        /// </summary>
        private static bool initialized = false;

        /// <summary>
        /// Unit of work created once by Initialize. It serves every query, insert and update in
        /// this class, so every caller in the process shares it.
        /// </summary>
        private static IUnitOfWork UOW { get; set; }

        /// <summary>
        /// Built in Initialize and passed to every QueryAsDataset call, so the loads and the delete
        /// always read current data instead of a request cache.
        /// </summary>
        private static RequestCacheConfig NoCacheConfig;

        /// <summary>
        /// Read once from the ApplicationID app setting when the type loads. The Dashboards getter
        /// compares each DashboardView.ApplicationId to this value.
        /// </summary>
        private static string _applicationId = ConfigurationManager.AppSettings["ApplicationID"];

        /// <summary>
        /// Assigned only in InitializeMenuManager. ProcessWidgetLinks calls GetMenu on it without a
        /// null check.
        /// </summary>
        private static IMenuManager _menuManager;

        /// <summary>
        /// IDs of the dashboards that belong to this application, rebuilt on every read. Widgets
        /// and DashboardRoles use it as their filter.
        /// </summary>
        private static List<string> DashboardIDs
        {
            get
            {
                List<string> dashboardIds = new List<string>();

                var dashboards = Dashboards;

                // When Dashboards is null or empty, the result is an empty list rather than null.
                // The Contains filters in Widgets and DashboardRoles then match nothing instead of
                // throwing.
                if (dashboards != null && dashboards.Any())
                {
                    dashboardIds = dashboards.Select(x => x.ID).ToList();
                }
                
                return dashboardIds;
            }
        }

        /// <summary>
        /// The runtime runs this once, before the first static member is used, so the caches are
        /// loaded before any caller reads them.
        /// </summary>
        static DashboardManager()
        {
            Initialize();
        }

        /// <summary>
        /// Loads run in the order dashboards, layouts, widgets. Widgets goes through DashboardIDs,
        /// which needs the dashboards first. A second call after a successful one skips the loads
        /// and only sets the flag again.
        /// </summary>
        public static void Initialize()
        {
            try
            {
                if (!Initialized)
                {
                    // A new unit of work is made only on the load path, so a retry after a failure
                    // replaces the earlier one.
                    UOW = UnitOfWorkFactory.StartNew();

                    NoCacheConfig = new RequestCacheConfig { UseCache = false, CacheDurationInSeconds = 0, LoadCache = false };

                    LoadDashboards();

                    LoadDashboardLayouts();

                    LoadWidgets();
                }

                // Reached only when no load has thrown. Each Load method rethrows a wrapped
                // exception on failure.
                Initialized = true;
            }
            catch (Exception ex)
            {
                log.Error("Failed to initialize DashboardManager", ex);
                // Lets a later explicit Initialize call retry the loads. Caches that were filled
                // before the failing load keep their values.
                Initialized = false;
            }
        }

        /// <summary>
        /// Must run after Initialize has set UOW, because the menu manager is built from it.
        /// </summary>
        public static void InitializeMenuManager()
        {
            _menuManager = MenuManagerFactory.GetMenuManager(UOW, log);
        }

        public static bool Initialized
        {
            get { return initialized; }
            set { initialized = value; }
        }

        private static List<DashboardView> _dashboards;

        /// <summary>
        /// Returns a new list on every read, holding only the dashboards whose ApplicationId equals
        /// the configured ApplicationID. Adding to or removing from the returned list leaves the
        /// cache unchanged. The elements are the cached objects themselves, so setting a property
        /// on one changes the cache.
        /// </summary>
        public static List<DashboardView> Dashboards
        {
            get
            {
                // Null means the dashboards were never loaded or the query returned no rows.
                // GetDashboard treats null and empty the same way.
                if (_dashboards == null)
                    return null;

                return _dashboards.Where(x => x.ApplicationId == _applicationId).ToList();
            }
            // Stores the full list for every application. Filtering happens only on read.
            set
            {
                _dashboards = value;
            }
        }

        private static List<Widget> _widgets;

        /// <summary>
        /// Widgets are filtered to those whose DashboardID belongs to one of this application's
        /// dashboards. DashboardIDs is evaluated again for every widget checked.
        /// </summary>
        public static List<Widget> Widgets
        {
            get
            {
                if (_widgets == null)
                    return null;

                return _widgets.Where(x => DashboardIDs.Contains(x.DashboardID)).ToList();
            }
            set
            {
                _widgets = value;
            }
        }

        private static List<DashboardRole> _dashboardRoles;

        /// <summary>
        /// Role rows filtered to this application's dashboards in the same way as Widgets. The
        /// result is null only while the backing list is null.
        /// </summary>
        public static List<DashboardRole> DashboardRoles
        {
            get
            {
                if (_dashboardRoles != null)
                    return _dashboardRoles.Where(x => DashboardIDs.Contains(x.DashboardID)).ToList();
                else
                    return null;
            }
            set
            {
                _dashboardRoles = value;
            }
        }

        /// <summary>
        /// Layouts grouped by the UserID stored with each row. The key "Default" holds one default
        /// layout per dashboard, and every other key is a user name. This cache is not filtered by
        /// application.
        /// </summary>
        public static Dictionary<string, List<DashboardLayout>> DashboardLayouts { get; set; }

        /// <summary>
        /// Returns a new empty list for any eventType. The argument is not read.
        /// </summary>
        public List<string> GetSubscriptions(string eventType)
        {
            return new List<string>();
        }

        /// <summary>
        /// Saves one user's layout for one dashboard, then updates DashboardLayouts[userID] when
        /// the save works. It returns false for a layout with no rows or a failed update.
        /// Exceptions are logged and rethrown to the caller.
        /// </summary>
        public static bool SaveLayout(DashboardLayout layout, string DashboardID, string userID)
        {
            try
            {
                bool ok = false;

                // A layout with zero rows is rejected before anything is written. A null Rows list
                // throws here and goes to the catch below.
                if (layout.Rows.Count == 0)
                {
                    return false;
                }

                // Collects only the rows that hold at least one widget. Rows without widgets are
                // dropped from what gets saved.
                List<Row> rows = new List<Row>();

                foreach (Row row in layout.Rows)
                {
                    int colCount = 0;

                    if (row.WidgetViewMeta != null && row.WidgetViewMeta.Count > 0)
                    {
                        rows.Add(row);

                        // ColumnCount is the sum of the widget sizes in the row. For example,
                        // sizes 2 and 4 give 6. Each size goes through ToString and int.Parse
                        // before it is added.
                        colCount = row.WidgetViewMeta.Select(y => y.WidgetSize).ToList().Select(x => int.Parse(x.ToString())).Sum();
                    }

                    // Rows without widgets also get ColumnCount 0, even though they are not
                    // carried over into the saved rows.
                    row.ColumnCount = colCount;
                }

                // If the incoming layout still has the Code of this dashboard's default layout, it
                // is a user edit of the default. Clearing the Code sends it down the insert path,
                // so the user gets their own row and the default row is not overwritten.
                if (DashboardLayouts.ContainsKey("Default") && DashboardLayouts["Default"] != null && DashboardLayouts["Default"].Count > 0)
                {
                    DashboardLayout defaultLayout = DashboardLayouts["Default"].Where(x => x.DashboardID == DashboardID).FirstOrDefault();

                    if (defaultLayout != null && defaultLayout.Code == layout.Code)
                    {
                        layout.Code = null;
                    }
                }

                // Rows are replaced after the loop, so layout.Rows must not be swapped while the
                // loop runs.
                layout.Rows = rows;

                // Null Code means a new row: first an insert with an empty Layout to get a key,
                // then an update that stores the JSON with that key as its Code. The else branch
                // updates an existing row directly.
                if (layout.Code == null)
                {
                    log.Debug(string.Format("Adding new layout for {0} for dashboard {1}.", userID, DashboardID));

                    ZEDS_DBLAYOUTS model = new ZEDS_DBLAYOUTS();

                    model.UserID = userID;
                    model.DashboardID = DashboardID;
                    model.Layout = null;

                    // Layout is null here, because the JSON has to contain the Code that only this
                    // insert produces.
                    B1Data insert = UOW.InsertUdtObject(model, model.UdtName, layout.Code);

                    log.Debug("Update Layout repsonse: " + insert.PayloadXML);

                    if (insert.Status == B1Status.OK)
                    {
                        // The new row key is read from the response payload at UDTEntryUpdate/key.
                        // It becomes the Code and Name of the row and of the layout object.
                        string newLayoutID = insert.GetXPathValueFromPayload("UDTEntryUpdate/key");

                        log.Debug(string.Format("Successfully added layout {0} for dashboard {1}.", newLayoutID, DashboardID));

                        layout.Code = newLayoutID;

                        model.Code = newLayoutID;
                        model.Name = newLayoutID;
                        // The layout is serialized with SerializeDashboardContractResolver, the
                        // same resolver LoadDashboardLayouts uses to read it, so both directions
                        // use one contract.
                        model.Layout = JsonConvert.SerializeObject(layout, new JsonSerializerSettings { ContractResolver = new SerializeDashboardContractResolver() });

                        B1Data update = UOW.UpdateUdtObject<ZEDS_DBLAYOUTS>(model, model.UdtName, layout.Code);

                        // If the insert works but this update fails, the row stays with an empty
                        // Layout. LoadDashboardLayouts skips such rows because U_Layout is blank.
                        if (update.Status == B1Status.ERROR)
                        {
                            log.Error(string.Format("Unable to update layout {0} for dashboard {1}. {2}", newLayoutID, DashboardID, update.ErrorXML));

                            ok = false;
                        }
                        else
                        {
                            log.Debug(string.Format("Successfully updated layout {0} for dashboard {1}.", newLayoutID, DashboardID));

                            ok = true;
                        }
                    }
                    else
                    {
                        log.Error(string.Format("Unable to update layout {0} for dashboard {1}. {2}", model.Code, DashboardID, insert.ErrorXML));

                        ok = false;
                    }

                }
                else
                {
                    log.Debug(string.Format("Updating layout {0} for dashboard {1}. ", layout.Code, DashboardID));
                    ZEDS_DBLAYOUTS model = new ZEDS_DBLAYOUTS();

                    model.Code = layout.Code;
                    model.Name = layout.Code;
                    model.UserID = userID;
                    model.DashboardID = DashboardID;
                    model.Layout = JsonConvert.SerializeObject(layout, new JsonSerializerSettings { ContractResolver = new SerializeDashboardContractResolver() });

                    B1Data update = UOW.UpdateUdtObject<ZEDS_DBLAYOUTS>(model, model.UdtName, layout.Code);

                    if (update.Status == B1Status.ERROR)
                    {
                        log.Error(string.Format("Unable to update layout {0} for dashboard {1}. {2}", layout.Code, DashboardID, update.ErrorXML));

                        ok = false;
                    }
                    else
                    {
                        log.Debug(string.Format("Successfully updated layout {0} for dashboard {1}.", layout.Code, DashboardID));

                        ok = true;
                    }

                }

                // The cache changes only after a save that worked. A user's earlier layout for the
                // same dashboard is swapped for the new object, which keeps at most one layout per
                // user and dashboard.
                if (ok)
                {
                    if (DashboardLayouts.ContainsKey(userID))
                    {
                        // Find returns null when the user has no layout for this dashboard yet.
                        // List.Remove(null) then returns false and removes nothing before the Add.
                        DashboardLayouts[userID].Remove(DashboardLayouts[userID].Find(x => x.DashboardID == DashboardID));
                        DashboardLayouts[userID].Add(layout);
                    }
                    else
                    {
                        DashboardLayouts.Add(userID, new List<DashboardLayout>() { layout });
                    }
                }

                return ok;
            }
            catch (Exception ex)
            {
                log.Error("Failed to save layout.", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Writes the "Default" row for a dashboard and mirrors it into DashboardLayouts["Default"]
        /// and into the cached dashboard's DefaultLayout. With removeExistingLayouts it then
        /// deletes the dashboard's other layouts and reloads them. Any failure is logged and gives
        /// false. Exceptions are not rethrown.
        /// </summary>
        public static bool SaveDefaultLayout(DashboardLayout layout, string dashboardId, bool removeExistingLayouts)
        {
            // Unlike SaveLayout, an empty but non-null Rows list is accepted, and rows without
            // widgets are kept.
            if (layout.Rows == null)
            {
                log.Debug("No rows added to new layout");
                return false;
            }

            try
            {
                ZEDS_DBLAYOUTS model = new ZEDS_DBLAYOUTS();

                // The literal "Default" is the user key that LoadDashboardLayouts groups by. That
                // is how default layouts end up under DashboardLayouts["Default"].
                model.UserID = "Default";
                model.DashboardID = dashboardId;
                model.Layout = null;

                // Column counts are worked out the same way as in SaveLayout. For example, widget
                // sizes 1, 2 and 3 give ColumnCount 6.
                foreach (Row row in layout.Rows)
                {
                    int colCount = 0;

                    if (row.WidgetViewMeta != null && row.WidgetViewMeta.Count > 0)
                    {
                        colCount = row.WidgetViewMeta.Select(y => y.WidgetSize).ToList().Select(x => int.Parse(x.ToString())).Sum();
                    }

                    row.ColumnCount = colCount;
                }

                // initialize the default layout ID value
                string defaultLayoutID = string.Empty;

                // check for existing default layouts in cache
                log.Debug(string.Format("Check cache for existing default layout: {0}", defaultLayoutID));

                // Looks up the Code of this dashboard's existing default layout. If there is one,
                // the row is updated in place. If not, a new row is inserted first.
                if (DashboardLayouts.ContainsKey("Default") && DashboardLayouts["Default"] != null && DashboardLayouts["Default"].Count > 0)
                {
                    // check for existing default layout and set defaultLayoutID to the existing value
                    DashboardLayout defaultLayout = DashboardLayouts["Default"].Where(x => x.DashboardID == dashboardId).FirstOrDefault();

                    if (defaultLayout != null)
                    {
                        log.Debug(string.Format("Default layout found, set defaultLayoutID: {0}", defaultLayoutID));
                        // From here the existing Code drives the update below, so the incoming
                        // layout.Code is replaced by it.
                        defaultLayoutID = defaultLayout.Code;
                    }
                }

                // report default layout ID
                log.Debug(string.Format("DefaultLayoutID: {0}", defaultLayoutID));

                // if default layout does not exist, insert a new record to UDT table
                if (string.IsNullOrEmpty(defaultLayoutID))
                {
                    log.Debug(string.Format("Adding new default layout for dashboard {0}.", dashboardId));

                    // Inserts with an empty Layout to obtain the row key. A status other than OK
                    // throws, and the outer catch turns that into false.
                    B1Data insert = UOW.InsertUdtObject(model, model.UdtName, layout.Code);

                    if (insert.Status == B1Status.OK)
                    {
                        string newLayoutID = insert.GetXPathValueFromPayload("UDTEntryUpdate/key");
                        // The new key is used for the UDT update and as the Code stored inside the
                        // serialized JSON.
                        defaultLayoutID = newLayoutID;
                        layout.Code = newLayoutID;

                        log.Debug(string.Format("Created default dashboard layout: {0}. {1} ", layout.Code, insert.PayloadXML));
                    }
                    else
                    {
                        // failed to create new default layout
                        // exception will be caught below
                        throw new Exception("Failed to Create New Default Layout: " + insert.ErrorMessage);
                    }
                }
                else
                {
                    // update existing default layout
                    log.Debug(string.Format("Update existing default layout: {0}", defaultLayoutID));
                    // Forces the incoming layout onto the existing default row, whatever Code the
                    // caller sent.
                    layout.Code = defaultLayoutID;

                }

                // set model values and serialize layout to Layout property before update
                model.Code = defaultLayoutID;
                model.Name = defaultLayoutID;
                model.Layout = JsonConvert.SerializeObject(layout, new JsonSerializerSettings { ContractResolver = new SerializeDashboardContractResolver() });

                // update UDT default layout
                log.Debug(string.Format("Updating layout {0} for dashboard {1}. ", layout.Code, dashboardId));
                // The full JSON is written by this update on both paths, whether the row was just
                // inserted or already existed.
                B1Data update = UOW.UpdateUdtObject<ZEDS_DBLAYOUTS>(model, model.UdtName, defaultLayoutID);

                // check update status
                if (update.Status == B1Status.OK)
                {
                    // After the update, the cache entry for this dashboard in "Default" is
                    // replaced, or a new "Default" list is made. The matching dashboard in
                    // Dashboards then gets this layout as its DefaultLayout. That dashboard is
                    // found in a filtered copy of the list, but the object itself is the cached
                    // one.
                    log.Debug(string.Format("Update existing default layout: {0} successful", defaultLayoutID));

                    // save/update default layout in dashboard model cache
                    log.Debug(string.Format("Check cache for existing default layout: {0}", defaultLayoutID));
                    // Another default layout for a different dashboard may share the list. Only
                    // the entry whose DashboardID matches is removed before the new one is added.
                    if (DashboardLayouts.ContainsKey("Default") && DashboardLayouts["Default"] != null && DashboardLayouts["Default"].Count > 0)
                    {
                        log.Debug(string.Format("Existing default layout {0} found - update default layout in cache", defaultLayoutID));
                        DashboardLayout defaultLayout = DashboardLayouts["Default"].Where(x => x.DashboardID == dashboardId).FirstOrDefault();

                        if (defaultLayout != null)
                        {
                            log.Debug(string.Format("Remove existing default layout {0} from cache", defaultLayoutID));
                            DashboardLayouts["Default"].Remove(defaultLayout);
                        }

                        log.Debug(string.Format("Re-add default layout {0} with updated layout to cache", defaultLayoutID));
                        DashboardLayouts["Default"].Add(layout);
                    }
                    else
                    {
                        // A "Default" key that holds null or an empty list is removed first,
                        // because Dictionary.Add throws on a key that already exists.
                        if (DashboardLayouts.ContainsKey("Default"))
                        {
                            log.Debug(string.Format("Remove default layout {0} found in cache with null/empty value", dashboardId));
                            DashboardLayouts.Remove("Default");
                        }

                        log.Debug(string.Format("Re-add default layout {0} with updated layout to cache", defaultLayoutID));
                        DashboardLayouts.Add("Default", new List<DashboardLayout>() { layout });
                    }

                    // update dashboard view default layout property
                    Dashboards.Find(x => x.ID == dashboardId).DefaultLayout = layout;
                    log.Debug(string.Format("Updated Default Layout: {0}", layout.Code));
                }
                else
                {
                    // failed to update default layout
                    // exception will be caught below
                    throw new Exception("Failed to Update Default Layout: " + layout.Code + " : " + update.ErrorMessage);
                }

                // Deletion happens only after the default row has been saved and cached. A failure
                // here still leaves the new default in place, but the method returns false.
                if (removeExistingLayouts)
                {
                    // remove all non-default dashboard layouts
                    try
                    {
                        log.Debug(string.Format("Run 'DeleteDashboardLayoutByIdUserId' query to remove all non-default layouts for dashboard ID: {0}", dashboardId));
                        KeyValuePair<string, object>[] qryParams = new[] { new KeyValuePair<string, object>("DashboardID", dashboardId) };
                        // The delete query gets DashboardID as its only parameter. After it runs,
                        // all layouts are reloaded from the table, so DashboardLayouts is rebuilt
                        // and the cache changes above are replaced by what the table now holds.
                        UOW.QueryAsDataset("Dashboard/DeleteDashboardLayoutByIdUserId.aspx", NoCacheConfig, qryParams);
                        log.Debug(string.Format("Removed all layouts for dashboard: {0}.", dashboardId));

                        // reload dashboard layouts
                        LoadDashboardLayouts();

                    }
                    catch (Exception ex)
                    {
                        // Wraps the failure with the dashboard ID. The outer catch logs only the
                        // outer message, with this exception attached.
                        throw new Exception(string.Format("Failed to remove all layouts for dashboard: {0}.", dashboardId), ex);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Every failure path ends here and turns into false, so callers get no exception
                // from this method.
                log.Error(ex.Message, ex);
                return false;
            }
        }

        /// <summary>
        /// Builds the dashboard view for one user. It returns null when any cache is empty, when no
        /// dashboard fits the user's roles, or when the ID matches no dashboard. An empty id picks
        /// the first dashboard in Dashboards order that one of the user's roles can see.
        /// </summary>
        public static DashboardView GetDashboard(string id, B1AuthenticationResultData authData, DashboardConfig config, string noDashboardResource, string savedDashboardID = "")
        {
            // Dashboards, roles and widgets must each hold at least one item. Without them no view
            // is built, even for a dashboard that needs none of the missing parts.
            if (Dashboards == null || Dashboards.Count == 0 || DashboardRoles == null || DashboardRoles.Count == 0 || Widgets == null || Widgets.Count == 0)
            {
                return null;
            }

            if (DashboardLayouts == null || DashboardLayouts.Count == 0)
            {
                log.Debug("No dashboard layouts for {0}. A global default layout may be created by a user with Dashboard Admin role.");
                // Missing layouts are not an error. An empty dictionary lets the lookups below go
                // ahead, and every dashboard then gets an empty default layout.
                DashboardLayouts = new Dictionary<string, List<DashboardLayout>>();
            }

            if (string.IsNullOrEmpty(id))
            {
                foreach (var dash in Dashboards)
                {
                    // For each dashboard in order, the first role row whose UserRole is among the
                    // user's roles and whose DashboardID matches gives the id. The loop stops at
                    // the first match.
                    id = DashboardRoles.Where(x => authData.Roles.Contains(x.UserRole) && x.DashboardID == dash.ID).Select(y => y.DashboardID).FirstOrDefault();

                    if (id != null)
                        break;
                }

                if (string.IsNullOrEmpty(id))
                {
                    return null;
                }
            }

            // An explicit id is not checked against the user's roles here. The role check below
            // only decides which dashboards appear in the selection list.
            var cachedDashboard = Dashboards.Where(x => x.ID == id).FirstOrDefault();

            // shallow copy of the cached dashboard, so the per-user values set below stay out of the cache
            IMapper Mapper = new MapperConfiguration(cfg => { cfg.AllowNullCollections = true; cfg.CreateMap<DashboardView, DashboardView>(); }).CreateMapper();
            // The copy lets UserName, Config, DashboardList and the other per-user values be set
            // without changing the cached DashboardView that every request shares.
            var selectedDashboard = cachedDashboard != null ? Mapper.Map<DashboardView, DashboardView>(cachedDashboard) : null;

            if (selectedDashboard != null)
            {
                selectedDashboard.UserName = authData.B1WebUserName;
                selectedDashboard.UserDisplayName = authData.B1WebDisplayName;

                selectedDashboard.Config = config;

                // Admin status comes only from holding the exact role name "Dashboard Admin".
                selectedDashboard.isAdmin = authData.Roles.Contains("Dashboard Admin") ? true : false;

                List<SelectListItem> listDashboardValues = new List<SelectListItem>();

                foreach (var dash in Dashboards)
                {
                    List<DashboardRole> roles = DashboardRoles.Where(y => y.DashboardID == dash.ID).ToList();

                    // A dashboard goes into the selection list when any of its role rows matches
                    // any role the user holds.
                    if (roles != null && roles.Count > 0 && authData.Roles.Any(x => roles.Any(y => y.UserRole == x))){
                        listDashboardValues.Add(new SelectListItem { Text = dash.DisplayName, Value = dash.ID });
                    }
                }

                if (listDashboardValues.Count == 0)
                {
                    // If the user can see no dashboard, the list holds one preselected item with
                    // the caller's text and an empty value, so the selector is never empty.
                    listDashboardValues.Add(new SelectListItem { Selected = true, Text = noDashboardResource, Value = "" });
                }

                selectedDashboard.DashboardList = listDashboardValues;

                selectedDashboard.SelectedDashboard = id;

                // All layouts from every user key, flattened into one list. The default is found
                // in it by Code, and it is reused below when the user has no layouts of their own.
                List<DashboardLayout> layouts = DashboardLayouts.SelectMany(d => d.Value).ToList();

                string defaultLayoutID = string.Empty;

                // Only the Code of the default is read here. The layout object is then looked up
                // by Code in the flattened list.
                if (DashboardLayouts.ContainsKey("Default") && DashboardLayouts["Default"] != null && DashboardLayouts["Default"].Count > 0)
                {
                    DashboardLayout defaultLayout = DashboardLayouts["Default"].Where(x => x.DashboardID == id).FirstOrDefault();

                    if (defaultLayout != null)
                    {
                        defaultLayoutID = defaultLayout.Code;
                    }
                }

                // With no default for this dashboard, defaultLayoutID stays empty and normally
                // matches no layout, so an empty default is built below.
                DashboardLayout selectedDashboardLayout = layouts.Where(x => x.Code == defaultLayoutID).FirstOrDefault();

                if (selectedDashboardLayout != null)
                {
                    selectedDashboard.DefaultLayout = selectedDashboardLayout;
                }
                else
                {
                    // A fresh layout with an empty row list and the dashboard's ID. A later
                    // SaveDefaultLayout can then work from it.
                    selectedDashboard.DefaultLayout = new DashboardLayout();
                    selectedDashboard.DefaultLayout.Rows = new List<Row>();
                    // accomodate for scenario where existing dashboard does not have default layout
                    // apply current dashboard ID to new default layout 
                    selectedDashboard.DefaultLayout.DashboardID = id;
                }

                foreach (Row row in selectedDashboard.DefaultLayout.Rows)
                {
                    // Column counts are worked out again from the widget sizes. Unlike the save
                    // methods, WidgetViewMeta is not checked for null here.
                    row.ColumnCount = row.WidgetViewMeta.Select(y => y.WidgetSize).ToList().Select(x => int.Parse(x.ToString())).Sum();
                }

                DashboardLayout selectedLayout = null;

                // Uses the user's own layout for this dashboard when they have one under their
                // user name. Otherwise the default is used. The chosen object is the cached
                // instance, not a copy.
                if (layouts.Count > 0 && DashboardLayouts.ContainsKey(authData.B1WebUserName))
                {
                    // From here layouts is the user's own list. That changes what the count below
                    // includes.
                    layouts = DashboardLayouts[authData.B1WebUserName];

                    selectedLayout = layouts.Where(x => x.DashboardID == id).FirstOrDefault();

                    if (selectedLayout == null)
                    {
                        selectedLayout = selectedDashboard.DefaultLayout;
                    }
                }
                else
                {
                    selectedLayout = selectedDashboard.DefaultLayout;
                }

                // When the user has layouts, this counts their layouts for the dashboard.
                // Otherwise it counts this dashboard's layouts across all keys in the flattened
                // list, "Default" included.
                List<DashboardLayout> selectedDashboardLayouts = layouts.Where(x => x.DashboardID == id).ToList();

                if (selectedDashboardLayouts != null)
                {
                    selectedLayout.CustomLayoutCount = selectedDashboardLayouts.Count();
                } 
                else
                {
                    selectedLayout.CustomLayoutCount = 0;
                }

                selectedDashboard.Widgets = new List<Widget>();

                // Fills the copied dashboard's Widgets. It also fills in RowIDs and prunes
                // WidgetViewMeta entries on the chosen layout's rows.
                LoadWidgetsByDashboard(selectedDashboard, selectedLayout);

                // Link processing runs after the widget copies exist, so link fields are set only
                // on this request's copies.
                ProcessWidgetLinks(selectedDashboard.Widgets, authData);

                selectedDashboard.Layout = selectedLayout;

                // The filter is turned on only when its query, label and name are all non-empty.
                // Its options come from that query, run with the user's B1WebID as EmpID.
                if (!string.IsNullOrEmpty(selectedDashboard.DashboardFilter.FilterParamQry) && !string.IsNullOrEmpty(selectedDashboard.DashboardFilter.FilterParamLabel) && !string.IsNullOrEmpty(selectedDashboard.DashboardFilter.FilterParamName))
                {
                    selectedDashboard.FilterQueryResults = GetFilterQueryResults(selectedDashboard.DashboardFilter.FilterParamQry, authData.B1WebID);
                    selectedDashboard.DashboardFilter.FilterEnabled = true;
                }
                else
                {
                    selectedDashboard.DashboardFilter.FilterEnabled = false;
                }

                // remove start and end date if date filtering setting is disabled
                if (!selectedDashboard.DashboardFilter.DateFilterEnabled)
                {
                    // Default dates are cleared only on this copy's DashboardFilter.
                    selectedDashboard.DashboardFilter.DefEndDate = string.Empty;
                    selectedDashboard.DashboardFilter.DefStartDate = string.Empty;
                }

                return selectedDashboard;
            }

            return null;
        }

        /// <summary>
        /// Add any drill down link to widgets that launch a target page.
        /// MenuLink Def --> Name/value paired param: Name="MenuLink" Value="Reports|Staff Report"
        /// UOM       --> welnoTra.BLL.Objects.Dashboard.WidgetParam.
        /// </summary>
        private static void ProcessWidgetLinks(List<Widget> dashboardWidgets, B1AuthenticationResultData authData)
        {
            // Widgets without a usable link end with ShowDrillDownLink false. A failure on one
            // widget is logged and skipped, so the others are still processed.
            log.Debug("Start ProcessWidgetLinks");

            // guard clause - no widgets
            if (dashboardWidgets == null || !dashboardWidgets.Any())
            {
                log.Debug("No dashboard widgets to process");
                return;
            }

            // guard clause - no widgets with target links
            var widgetParams = dashboardWidgets.SelectMany(x => x.Meta.WidgetParams);
            // The menu is fetched only if at least one widget has a MenuLink parameter with a
            // non-blank value.
            if (!widgetParams.Any(x => x.Name == "MenuLink" && !String.IsNullOrWhiteSpace(x.Value)))
            {
                log.Debug("No dashboard widgets found with valid MenuLink params to process.");
                return;
            }

            //// Get target portal menu
            log.Debug("Retrieving portal menu.");
            // GetMenu receives the user's auth data. Menu entries the user cannot reach may be
            // absent, and such links are then skipped below with a warning.
            List<IMenuItem> portalMenu = _menuManager.GetMenu(PortalUtility.MenuType, authData);
            if (portalMenu == null || !portalMenu.Any())
            {
                log.ErrorFormat("Unable to process dashboard widget links. Failed to retrieve portal menu.");
                return;
            }

            // Flatten portal menu for easier search of target link 
            List<IMenuItem> flattenedMenu = MenuHelper.FlattenMenu(portalMenu);
            
            // Each widget starts with its link turned off. The flag is turned on only after the
            // URL and the display text are both resolved.
            foreach (var widget in dashboardWidgets)
            {
                try
                {
                    //--------------------------------------
                    // Initialize Link
                    widget.ShowDrillDownLink = false;
                    widget.DrillDownLinkURL = string.Empty;
                    widget.DrillDownLinkText = string.Empty;

                    //--------------------------------------
                    // Determine URL for drill-down link
                    // Does this widget have a link set-up?
                    var menuLinkParam = widget.Meta.WidgetParams.FirstOrDefault(x => x.Name == "MenuLink");
                    // Only the first MenuLink parameter of a widget is used. A blank value means
                    // the widget has no link.
                    if (menuLinkParam == null || String.IsNullOrWhiteSpace(menuLinkParam.Value))
                        continue;
                    
                    log.DebugFormat("Valid MenuLink param found for dashboard widget Id = {0}.", widget.ID);

                    // - The drill-down link display text param must exist
                    var menuLinkDisplayTextParam = widget.Meta.WidgetParams.FirstOrDefault(x => x.Name == "MenuLinkDisplayText");
                    // The MenuLinkDisplayText parameter has to exist, but its value may be blank.
                    // A blank value falls back to the menu entry's DisplayName.
                    if (menuLinkDisplayTextParam == null)
                    {
                        log.ErrorFormat("Missing MenuLinkDisplayText param for dashboard widget Id = {0}. Link will not be displayed.", widget.ID);
                        continue;
                    }

                    //--------------------------------------
                    // Find target menu entry, determine target link URL

                    // - Locate menu entry that points to target view (i.e. the menu entry that is named in the MenuLink param)            
                    log.DebugFormat("Locating menu entry '{0}' in portal menu", menuLinkParam.Value);
                    // The MenuLink value is searched in the flattened menu, so an entry at any
                    // depth can be a target.
                    IMenuItem targetMenuEntry = MenuHelper.FindMenuEntry(flattenedMenu, menuLinkParam.Value);

                    if (targetMenuEntry == null)
                    {
                        log.WarnFormat("The menu entry '{0}' is either not valid or the current user does not have required role(s) to access. Link will not be displayed.", menuLinkParam.Value);
                        continue;
                    }
                    
                    // An empty return means the menu entry has no Href. The widget is then skipped
                    // with its link still off.
                    string widgetLinkURL = GetWidgetLinkURL(flattenedMenu, targetMenuEntry);

                    if (string.IsNullOrWhiteSpace(widgetLinkURL))
                    {
                        log.ErrorFormat("Unable to determine URL for widget dashboard link. Href for menu entry '{0}' is null/empty. Link will not be displayed.", menuLinkParam.Value);
                        continue;
                    }
                
                    widget.DrillDownLinkURL = widgetLinkURL;

                    //--------------------------------------
                    // Determine display text for drill-down link
                    // - custom display name?
                    //   Equal to the value of MenuLinkDisplayText param
                    string widgetLinkText = GetWidgetLinkDisplayText(targetMenuEntry, menuLinkDisplayTextParam.Value);

                    // Text is blank only when both the parameter value and the menu entry's
                    // DisplayName are blank.
                    if (string.IsNullOrWhiteSpace(widgetLinkText))
                    {
                        log.ErrorFormat("Unable to determine display text for widget dashboard link. MenuLinkDisplayText is not set and DisplayName for menu entry '{0}' is null/empty. Link will not be displayed.", menuLinkParam.Value);
                        continue;
                    }

                    widget.DrillDownLinkText = widgetLinkText;

                    //--------------------------------------
                    widget.DrillDownLinkTarget = !string.IsNullOrWhiteSpace(targetMenuEntry.Target) ? targetMenuEntry.Target : string.Empty;
                    // Set last, so any exception thrown before this point leaves the link hidden.
                    widget.ShowDrillDownLink = true;
                }
                catch (Exception ex)
                {
                    // The catch covers one widget at a time. The loop goes on with the next
                    // widget.
                    string errMsg = string.Format("Unable to process dashboard link for widget Id = {0}. An exception occurred: {1}", widget.ID, ex.Message);
                    log.Error(errMsg, ex);
                    continue;
                }
            }
            
            log.Debug("End ProcessWidgetLinks");
        }

        /// <summary>
        /// The parameter value wins whenever it is not blank. Otherwise the menu entry's
        /// DisplayName is used. Empty means neither is available.
        /// </summary>
        private static string GetWidgetLinkDisplayText(IMenuItem menuEntry, string displayTextParamValue)
        {
            if (string.IsNullOrWhiteSpace(displayTextParamValue))
            {
                // - Use the menu name
                if (!string.IsNullOrWhiteSpace(menuEntry.DisplayName))
                    return menuEntry.DisplayName;

                return string.Empty;
            }
            else
            {
                // - Use explicit Display Text
                return displayTextParamValue;
            }
        }

        /// <summary>
        /// Turns a menu entry into the link URL. When a breadcrumb can be built from the entry's
        /// place in the flattened menu, it adds breadcrumbTitle and breadcrumbType=ADD query
        /// parameters.
        /// </summary>
        private static string GetWidgetLinkURL(List<IMenuItem> flattenedMenu, IMenuItem menuEntry)
        {
            if (string.IsNullOrWhiteSpace(menuEntry.Href))
            {
                return string.Empty;
            }

            // - determine the link URL
            string linkURL = MenuHelper.GetFullUrl(menuEntry);
            
            log.DebugFormat("Dashboard widget link url = {0}", linkURL);
            
            // - Build the breadcrumb
            // - Determine the title of the target page up the target page's menu ancestry
            log.DebugFormat("Determining breadcrumb for dashboard widget link");
            // With no breadcrumb the URL is returned without the two query parameters.
            string targetPageBreadcrumb = BreadcrumbHelper.GetBreadcrumbForMenuEntry(flattenedMenu, menuEntry);
            if (!string.IsNullOrWhiteSpace(targetPageBreadcrumb))
            {
                linkURL = PortalUtility.AddQueryParamToUrl(linkURL, "breadcrumbTitle", targetPageBreadcrumb);
                linkURL = PortalUtility.AddQueryParamToUrl(linkURL, "breadcrumbType", "ADD");
            }

            return linkURL;
        }

        /// <summary>
        /// Adds copies of the dashboard's widgets to dashboardView.Widgets with Bootstrap column
        /// classes. It then cleans the layout's rows in place: a RowID is filled in when blank,
        /// ColumnCount is worked out again, and entries whose widget is not among the copies are
        /// removed. The caller must set dashboardView.Widgets to a list first.
        /// </summary>
        private static void LoadWidgetsByDashboard(DashboardView dashboardView, DashboardLayout layout)
        {
            // setup automapper settings
            IMapper Mapper = new MapperConfiguration(cfg =>
            {
                // Self-maps for every nested widget type, so that Map builds new nested objects
                // instead of sharing the cached Meta and parameter objects.
                cfg.CreateMap<Widget, Widget>();
                cfg.CreateMap<WidgetMeta, WidgetMeta>();
                cfg.CreateMap<WidgetType, WidgetType>();
                cfg.CreateMap<WidgetEventSubscription, WidgetEventSubscription>();
                cfg.CreateMap<WidgetParam, WidgetParam>();
                cfg.CreateMap<WidgetParamChoice, WidgetParamChoice>();
                cfg.CreateMap<WidgetParamMeta, WidgetParamMeta>();
                cfg.CreateMap<WidgetParamChoicesMeta, WidgetParamChoicesMeta>();
            }).CreateMapper();

            // build widget collection by layout
            foreach (Widget widget in Widgets.Where(x => x.DashboardID == dashboardView.ID))
            {
                // use automapper to avoid holding reference to original object
                Widget widgetCopy = new Widget();
                // Mapping onto a new Widget keeps CssClass and the link fields set later off the
                // cached widget.
                Mapper.Map(widget, widgetCopy);

                // resolve width
                string widgetWidth = widgetCopy.Meta.PreferredSize;
                // The first WidgetViewMeta for this widget in any row of the layout gives the
                // width. A size of 0 or no entry falls back to Meta.PreferredSize.
                WidgetViewMeta widgetMetaView = layout.Rows.SelectMany(x => x.WidgetViewMeta).Where(x => x.WidgetID == widget.ID).FirstOrDefault();

                if (widgetMetaView != null && widgetMetaView.WidgetSize != 0)
                {
                    widgetWidth = widgetMetaView.WidgetSize.ToString();
                }

                // Width n out of 6 maps to col-md-(2n) on Bootstrap's 12-column grid. For example,
                // 3 gives col-md-6 and 6 gives col-md-12. Any other value, such as "7" or a blank
                // PreferredSize, falls back to col-md-6.
                switch (widgetWidth)
                {
                    case "1":
                        widgetCopy.CssClass = "col-md-2";
                        break;
                    case "2":
                        widgetCopy.CssClass = "col-md-4";
                        break;
                    case "3":
                        widgetCopy.CssClass = "col-md-6";
                        break;
                    case "4":
                        widgetCopy.CssClass = "col-md-8";
                        break;
                    case "5":
                        widgetCopy.CssClass = "col-md-10";
                        break;
                    case "6":
                        widgetCopy.CssClass = "col-md-12";
                        break;
                    default:
                        widgetCopy.CssClass = "col-md-6";
                        break;
                }

                dashboardView.Widgets.Add(widgetCopy);
            }

            // The class set in the first loop is set again here, only for widgets placed in a row,
            // using the same width rule.
            foreach (Row row in layout.Rows)
            {
                // A blank RowID gets a new GUID, so every row has an ID once the view is built.
                if (string.IsNullOrWhiteSpace(row.RowID))
                {
                    row.RowID = Guid.NewGuid().ToString();
                }

                // The count is reset and rebuilt only from widgets that still exist, so entries
                // that get removed do not add to it.
                row.ColumnCount = 0;

                if (row.WidgetViewMeta != null && row.WidgetViewMeta.Count() > 0)
                {
                    // Indexes of entries whose widget is not among the copied widgets. They are
                    // removed after the loop, because removing during a foreach over the same list
                    // would throw.
                    List<int> wmTrash = new List<int>();

                    int index = 0;

                    foreach (WidgetViewMeta wm in row.WidgetViewMeta)
                    {
                        Widget widget = dashboardView.Widgets.Where(w => w.ID == wm.WidgetID).FirstOrDefault();

                        if (widget != null)
                        {
                            string widgetWidth = widget.Meta.PreferredSize;
                            // The width comes from the first entry for this widget in the whole
                            // layout, not from the current entry. A widget listed twice uses the
                            // same size in both places.
                            WidgetViewMeta widgetMetaView = layout.Rows.SelectMany(x => x.WidgetViewMeta).Where(x => x.WidgetID == widget.ID).FirstOrDefault();

                            if (widgetMetaView != null)
                            {
                                if (widgetMetaView.WidgetSize != 0)
                                {
                                    widgetWidth = widgetMetaView.WidgetSize.ToString();
                                }
                            }

                            // int.Parse throws when the fallback PreferredSize is not a number.
                            // Sizes 2 and 4, for example, give ColumnCount 6.
                            row.ColumnCount = row.ColumnCount + int.Parse(widgetWidth);

                            switch (widgetWidth)
                            {
                                case "1":
                                    widget.CssClass = "col-md-2";
                                    break;
                                case "2":
                                    widget.CssClass = "col-md-4";
                                    break;
                                case "3":
                                    widget.CssClass = "col-md-6";
                                    break;
                                case "4":
                                    widget.CssClass = "col-md-8";
                                    break;
                                case "5":
                                    widget.CssClass = "col-md-10";
                                    break;
                                case "6":
                                    widget.CssClass = "col-md-12";
                                    break;
                                default:
                                    widget.CssClass = "col-md-6";
                                    break;
                            }
                        }
                        else
                        {
                            // The entry's position is kept, because the removal below works by
                            // index.
                            wmTrash.Add(index);
                        }

                        index = index + 1;
                    }

                    // Removing from the highest index down keeps the lower indexes valid. Trash
                    // indexes 1 and 3 are removed as 3, then 1.
                    foreach (int wmTrashIndex in wmTrash.OrderByDescending(i => i))
                    {
                        row.WidgetViewMeta.RemoveAt(wmTrashIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Reads every widget row and deserializes its meta and type JSON. It replaces the widget
        /// cache only when there is at least one row, and otherwise keeps the earlier value.
        /// Failures are rethrown, wrapped, to Initialize.
        /// </summary>
        private static void LoadWidgets()
        {
            log.Debug("Retrieving widgets.");

            try
            {
                List<KeyValuePair<string, object>> qryParams = new List<KeyValuePair<string, object>>();

                // Data starts as null. Meta and WidgetType are deserialized from the U_WidgetMeta
                // and U_WidgetTypeMeta columns, so bad JSON in any row fails the whole load.
                var widgets = UOW.QueryAsDataset("Dashboard/Dashboard Widgets.aspx", NoCacheConfig, qryParams.ToArray()).Tables[0].AsEnumerable().Select(r => new Widget()
                {
                    DashboardID = r["U_DashboardID"].ToString(),
                    ID = r["Code"].ToString(),
                    Data = null,
                    Meta = JsonConvert.DeserializeObject<WidgetMeta>(r["U_WidgetMeta"].ToString()),
                    WidgetType = JsonConvert.DeserializeObject<WidgetType>(r["U_WidgetTypeMeta"].ToString()),
                });

                // An empty result leaves Widgets unchanged. On the first load it stays null, and
                // GetDashboard then returns null.
                if (widgets.Count() > 0)
                {
                    Widgets = widgets.ToList();
                }
                else
                {
                    log.Error("No widgets available.");
                }

                log.Debug("Widgets retrieved.");
            }
            catch (Exception ex)
            {
                log.Error("Failed to load widgets.");
                throw new Exception("Failed to load/fetch widgets.", ex);
            }
        }

        /// <summary>
        /// Runs the named query with the appended ".aspx" suffix and EmpID as its only parameter.
        /// The first column of each row becomes the option value and the second becomes the text.
        /// An empty list is logged and still returned. Failures are wrapped and rethrown.
        /// </summary>
        public static List<SelectListItem> GetFilterQueryResults(string filterParamQry, string empId)
        {
            log.Debug("Retrieve dashboard filter options.");

            List<KeyValuePair<string, object>> qryParams = new List<KeyValuePair<string, object>>();

            qryParams.Add(new KeyValuePair<string, object>("EmpID", empId));

            try
            {
                // Columns are read by position, so the query must return the value before the
                // text.
                List<SelectListItem> listFilterValues = UOW.QueryAsDataset(filterParamQry + ".aspx", NoCacheConfig, qryParams.ToArray()).Tables[0].AsEnumerable().Select(r => new SelectListItem()
                {
                    Value = r[0].ToString(),
                    Text = r[1].ToString(),
                }).ToList();

                if (listFilterValues.Count() == 0)
                {
                    log.Error("No filter options available.");
                }

                log.Debug("Dashboard filter options retrieved.");

                return listFilterValues;
            }
            catch (Exception ex)
            {
                log.Error("Failed to load filter options.");
                throw new Exception("Failed to load/fetch filter options.", ex);
            }
        }

        /// <summary>
        /// Load Dashboards
        /// </summary>
        private static void LoadDashboards()
        {
            // Reads dashboards from the first result table and role assignments from the second.
            // Each cache is replaced only when its table has rows.
            log.Debug("Retrieving dashboards.");

            try
            {
                List<KeyValuePair<string, object>> qryParams = new List<KeyValuePair<string, object>>();

                // One call returns both tables. A missing second table throws and gets wrapped
                // below.
                DataSet ds = UOW.QueryAsDataset("Dashboard/Dashboards.aspx", NoCacheConfig, qryParams.ToArray());

                // ApplicationId falls back to "ZQP" when the column is empty. Dates that are not
                // null are formatted as year-month-day with the time dropped, and null dates
                // become empty strings. DateFilterEnabled is true only for the exact value "Y".
                var dashboards = ds.Tables[0].AsEnumerable().Select(r => new DashboardView()
                {
                    ID = r["Code"].ToString(),
                    Name = r["Name"].ToString(),
                    DisplayName = r["U_DisplayName"].ToString(),

                    ApplicationId = String.IsNullOrEmpty(r["U_Application"].ToString()) ? "ZQP" : r["U_Application"].ToString(),

                    DashboardFilter = new DBFilter()
                    {
                        DefStartDate = Convert.IsDBNull(r["U_DefStartDate"]) ? "" : String.Format("{0:yyyy-MM-dd}", Convert.ToDateTime(r["U_DefStartDate"].ToString()).Date).Trim(),
                        DefEndDate = Convert.IsDBNull(r["U_DefEndDate"]) ? "" : String.Format("{0:yyyy-MM-dd}", Convert.ToDateTime(r["U_DefEndDate"].ToString()).Date).Trim(),
                        FilterParamName = r["U_FilterParamName"].ToString(),
                        FilterParamLabel = r["U_FilterParamLabel"].ToString(),
                        FilterParamQry = r["U_FilterParamQry"].ToString(),
                        DateFilterEnabled = r["U_AllowDateFiltering"].ToString() == "Y" ? true : false
                    }
                });

                // Each role row links a dashboard ID to a role name, taken from the Name column.
                var roles = ds.Tables[1].AsEnumerable().Select(r => new DashboardRole()
                {
                    DashboardID = r["U_DashboardID"].ToString(),
                    UserRole = r["Name"].ToString(),
                });


                // With no dashboard rows, Dashboards keeps its earlier value, which is null on the
                // first load.
                if (dashboards.Count() > 0)
                {
                    Dashboards = dashboards.ToList();

                    log.Debug("Dashboards retrieved.");
                }
                else
                {
                    log.Error("No dashboards available.");
                }

                // With no role rows, DashboardRoles stays as it was. On the first load it stays
                // null, and GetDashboard then returns null.
                if (roles.Count() > 0)
                {
                    DashboardRoles = roles.ToList();

                    log.Debug("Roles retrieved.");
                }
                else
                {
                    log.Debug("No roles assigned.");
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed to load dashboards.");
                throw new Exception("Failed to load/fetch dashboards.", ex);
            }
        }

        /// <summary>
        /// Rebuilds DashboardLayouts from every layout row whose U_Layout is not blank. Rows are
        /// grouped by U_UserID, so default rows land under "Default". The dictionary is always
        /// replaced, with an empty one when no rows remain.
        /// </summary>
        private static void LoadDashboardLayouts()
        {
            log.Debug("Retrieving dashboards layouts.");

            try
            {
                // Rows with a blank Layout are skipped, such as one left after an insert whose
                // follow-up update failed. The JSON is read with the same contract resolver the
                // save methods use.
                var layouts = UOW.QueryAsDataset("Dashboard/Dashboard Layouts.aspx", NoCacheConfig, new KeyValuePair<string, object>[] { }).Tables[0].AsEnumerable()
                    .Where(r => !String.IsNullOrWhiteSpace(r["U_Layout"].ToString()))
                    .Select(r => new
                    {
                        Code = r["Code"].ToString(),
                        UserID = r["U_UserID"].ToString(),
                        DashboardLayout = JsonConvert.DeserializeObject<DashboardLayout>(r["U_Layout"].ToString(), new JsonSerializerSettings
                        {
                            ContractResolver = new SerializeDashboardContractResolver()
                        })
                    })
                    .OrderBy(l => l.UserID).ToList();
                
                // The row key is the authority for Code. It overwrites whatever Code the stored
                // JSON holds. A row whose JSON deserializes to null is kept as a null entry.
                foreach (var layout in layouts)
                {
                    if (layout.DashboardLayout != null)
                    {
                        layout.DashboardLayout.Code = layout.Code;
                    }
                }
                
                // Grouping by UserID gives one list per user, plus "Default". The earlier ordering
                // only puts the rows in order by UserID before grouping.
                var dashboardLayouts = layouts
                    .GroupBy(
                        item => item.UserID,
                        y => y.DashboardLayout).ToDictionary(grp => grp.Key, y => y.ToList());

                if (dashboardLayouts != null && dashboardLayouts.Count() > 0)
                {
                    DashboardLayouts = dashboardLayouts;

                    log.Debug("Dashboards layouts retrieved.");
                }
                else
                {
                    // An empty dictionary instead of null lets the save methods and GetDashboard
                    // call ContainsKey without a null check.
                    DashboardLayouts = new Dictionary<string, List<DashboardLayout>>();

                    log.Error("No dashboards layouts available.");
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed to load dashboard layouts.");
                throw new Exception("Failed to load/fetch dashboard layouts.", ex);
            }
        }
    }
}
