/*
 * Adapts the recent-activity helper for Quadavia. It adds an equipment grid bound to table 5, lets
 * the base add the remaining grids, and builds its own query URI.
 */
using System.Web;
using System.Web.UI.WebControls;
using B1ClientEnabler.Core.UI;
using DevExpress.Web;
using System.Data;
using B1CustomerPortal.controls;
using B1CustomerPortal.objects.Services;

namespace B1CustomerPortal.objects.Services.Quadavia
{
    #region QuadaviaRecentActivityHelper
    public class QuadaviaRecentActivityHelper : RecentActivityHelper
    {
        #region "Datatables"
        public DataTable Equipment = new DataTable();
        #endregion

        public QuadaviaRecentActivityHelper(RecentActivity _recentActivity)
            : base(_recentActivity)
        {
        }

        protected override void MapDataTablesToGrids(DataSet ds)
        {
            // The equipment grid is searched for inside the manager's CurrentUserControl, not the
            // page, so LoadUserControl must have run first.
            RecentActityGrids.Add(new RecentActityGrid(ds, 5, GetGrid("equipmentGrid", RecentActivity.RecentActivityManager.CurrentUserControl), true));
            base.MapDataTablesToGrids(ds);
        }

        protected override string FormatURI(string uri, string queryLanguageSuffix, string query)
        {
            // Ignores both the incoming uri and the language suffix, and appends the query text as
            // given.
            return "/query/QUADAVIA/DASH_ORDERS.aspx?query=" + query + "&format=dataset&[@CARDCODE]&[@BRANCHID]";
        }
    }
    #endregion
}
