/*
 * RecentActivityManager builds the recent-activity helper for the current partner by type name via
 * reflection, and places the partner's equipment control. The helper binds a B1DataSource, reads
 * its XML into a DataSet, pairs table indexes with grids, then binds each grid to its table.
 * Subclasses change the URI through FormatURI and the grid list through MapDataTablesToGrids.
 * ShowFooter later fills the language suffix into a grid's footer link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using B1ClientEnabler.Core.UI;
using System.Data;
using B1CustomerPortal.utility;
using System.Web.UI;
using System.Xml;
using System.IO;
using DevExpress.Web;
using System.Web.UI.WebControls;
using log4net;
using B1CustomerPortal.controls;

namespace B1CustomerPortal.objects.Services
{
    #region RecentActivityManager
    public class RecentActivityManager: BaseServicesManager
    {
        protected override string UserControlName { get { return "RecentActivityEquipmentGrid.ascx"; } }
        public RecentActivityHelper CurrentActivityHelper { get; private set;}

        /// <summary>
        /// Resets ObjectsPath, discarding the partner namespace set by the base constructor. It
        /// then builds the helper's type name and creates the helper with the page as its only
        /// constructor argument, keeping the result in CurrentActivityHelper.
        /// </summary>
        public RecentActivityHelper GetRecentActivityHelperInstance(controls.RecentActivity page)
        {
            // For Recent Activity, the currently supported strategic partner is Quadavia.
            ObjectsPath = "B1CustomerPortal.objects.Services";

            // The partner name appears twice, as namespace and as class prefix: partner "Quadavia"
            // gives "B1CustomerPortal.objects.Services.Quadavia.QuadaviaRecentActivityHelper"; with
            // no partner it gives "B1CustomerPortal.objects.Services.RecentActivityHelper".
            string objectPath = string.Format("{0}.{1}{2}{3}", ObjectsPath,
                                    !string.IsNullOrEmpty(StrategicPartnerName) ? StrategicPartnerName + "." : string.Empty,
                                    StrategicPartnerName.Trim(),
                                    typeof(RecentActivityHelper).Name);
            // Type.GetType with a name that is not assembly-qualified returns null when it finds
            // no match, and Activator.CreateInstance then throws.
            Type activityHelperType = GetActivityHelperType(objectPath);

            object[] constructorParameter = { page };
            // The resolved type must derive from RecentActivityHelper, or the cast throws
            // InvalidCastException.
            CurrentActivityHelper = (RecentActivityHelper)Activator.CreateInstance(activityHelperType, constructorParameter);

            return CurrentActivityHelper;
        }

        /// <summary>
        /// Virtual so a subclass can replace how the name becomes a Type.
        /// </summary>
        protected virtual Type GetActivityHelperType(string objectPath)
        {
            return Type.GetType(objectPath);
        }

        /// <summary>
        /// Adds the control only when it is non-null and not already a child of the placeholder, so
        /// repeated calls do not add it twice.
        /// </summary>
        internal void AddUserControl(PlaceHolder placeHolderEquipmentGrid, UserControl usercontrol)
        {
            if (usercontrol != null && !placeHolderEquipmentGrid.Controls.Contains(usercontrol))
            {
                placeHolderEquipmentGrid.Controls.Add(usercontrol);
            }
        }
    }
    #endregion 

    #region RecentActivityHelper
    public class RecentActivityHelper
    {
        /// <summary>
        /// Each entry pairs a DataSet table index with its grid. The list is filled by
        /// MapDataTablesToGrids and read by DataBind and ShowFooter.
        /// </summary>
        public List<RecentActityGrid> RecentActityGrids { get; set; }
        protected RecentActivity RecentActivity { get; set; }

        #region "Datatables"
        public DataTable Orders = new DataTable();
        public DataTable Invoices = new DataTable();
        public DataTable Payments = new DataTable();
        public DataTable Deliveries = new DataTable();
        public DataTable Credits = new DataTable();
        #endregion
        public RecentActivityHelper(RecentActivity _recentActivity)
        {
            this.RecentActityGrids = new List<RecentActityGrid>();
            RecentActivity = _recentActivity;
        }

        private RecentActivityHelper() {}

        public void BindOrders(B1DataSource OrderData, ILog log, string query)
        {
            BasePage basePage = (BasePage)RecentActivity.Page;

            string uri = OrderData.URI;
            // FormatURI gets an empty query on the first request and the caller's query on
            // postbacks. The base version ignores the query and only fills {0} with the language
            // suffix.
            if (!basePage.IsPostBack)
                OrderData.URI = FormatURI(uri, basePage.QueryLanguageSuffix, string.Empty);
            else
                OrderData.URI = FormatURI(uri, basePage.QueryLanguageSuffix, query);

            try
            {
                OrderData.DataBind();
            }
            catch (Exception ex)
            {
                // If binding fails, the original URI is retried with {0} filled by an empty
                // string, so without the language suffix. A second failure propagates.
                log.Debug(string.Format("Failed to find query in category B1WebAPI_CP{0}", basePage.QueryLanguageSuffix), ex);
                OrderData.URI = string.Format(uri, "");
                OrderData.DataBind();
            }
            DataSet ds = new DataSet();
            // DTD processing is prohibited and no resolver is set, so the XML cannot carry a DTD
            // or pull in external entities.
            XmlReader xmlRead = new XmlTextReader(new StringReader(OrderData.Data)) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            ds.ReadXml(xmlRead);

            // Grids must be mapped before binding, because DataBind walks RecentActityGrids.
            MapDataTablesToGrids(ds);
            DataBind(ds);
        }

        protected virtual string FormatURI(string uri, string queryLanguageSuffix, string query)
        {
            return string.Format(uri, queryLanguageSuffix);
        }

        /// <summary>
        /// Table positions are fixed: orders 0, invoices 1, payments 2, deliveries 3, credits 4 and
        /// quotes 5. An index the DataSet lacks throws as soon as its RecentActityGrid is built.
        /// </summary>
        protected virtual void MapDataTablesToGrids(DataSet ds)
        {
            RecentActityGrids.Add(new RecentActityGrid(ds, 0, GetGrid("orderGrid", RecentActivity), true));
            RecentActityGrids.Add(new RecentActityGrid(ds, 1, GetGrid("invoiceGrid", RecentActivity), true));
            RecentActityGrids.Add(new RecentActityGrid(ds, 2, GetGrid("paymentGrid", RecentActivity), true));
            RecentActityGrids.Add(new RecentActityGrid(ds, 3, GetGrid("deliveryGrid", RecentActivity), true));
            RecentActityGrids.Add(new RecentActityGrid(ds, 4, GetGrid("creditsGrid", RecentActivity), true));

            // The Quadavia build uses table 5 for equipment instead of quotes.
            if (!UsingCustoms.Quadavia)
                RecentActityGrids.Add(new RecentActityGrid(ds, 5, GetGrid("quoteGrid", RecentActivity), true));
        }

        /// <summary>
        /// A missing control yields null; a control of another type throws InvalidCastException.
        /// </summary>
        protected object GetGrid(string gridName, Control parentControl)
        {
            return (ASPxGridView)parentControl.FindControl(gridName);
        }
        
        protected void DataBind(DataSet ds)
        {
            foreach (var grid in RecentActityGrids)
            {
                // Binds each mapped grid, in list order, to the table at its stored index.
                DataTable dt = ds.Tables[grid.Index];
                grid.Grid.DataSource = dt;
                grid.Grid.DataBind();
            }
        }

        /// <summary>
        /// Finds the entry whose grid ID matches currentGrid; a grid not in the list is left
        /// unchanged. When ShowFooter is set, the page's QueryLanguageSuffix fills {0} of the
        /// footer link urlEdit, so "edit{0}.aspx" with suffix "_X" becomes "edit_X.aspx".
        /// </summary>
        public void ShowFooter(DevExpress.Web.ASPxGridView currentGrid)
        {
            var grid = RecentActityGrids.Where(x => x.Grid.ID == currentGrid.ID).FirstOrDefault();
            if (grid != null && grid.ShowFooter)
            {
                BasePage basePage = (BasePage)grid.Grid.Page;
                HyperLink urlEdit = grid.Grid.FindFooterRowTemplateControl("urlEdit") as HyperLink;
                urlEdit.NavigateUrl = string.Format(urlEdit.NavigateUrl,basePage.QueryLanguageSuffix);
            }
        }
    }
    #endregion

    #region RecentActivityGrid
    public class RecentActityGrid
    {
        private RecentActityGrid() { }
        /// <summary>
        /// Reads the table eagerly, so a bad index fails here rather than at bind time. The grid
        /// argument must be an ASPxGridView or null.
        /// </summary>
        public RecentActityGrid(DataSet dataSet, int index, object grid, bool showFooter)
        {
            ReportDataTable = dataSet.Tables[index];
            this.Index = index;
            this.Grid = (ASPxGridView)grid;
            this.ShowFooter = showFooter;
        }

        public int Index { get; set; }
        public DataTable ReportDataTable { get; set; }
        public ASPxGridView Grid { get; set; }
        public bool ShowFooter { get; set; }
    }
    #endregion
}  
