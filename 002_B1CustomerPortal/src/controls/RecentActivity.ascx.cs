using System;
using System.Reflection;
using System.Web.UI.WebControls;
using B1ClientEnabler.Core.UI;
using B1CustomerPortal.objects.Services;
using DevExpress.Web;
using log4net;

namespace B1CustomerPortal.controls
{
    /// <summary>
    /// The recent activity grids (orders, invoices, payments, deliveries, credits, quotes), one
    /// table each of OrderData's reply; the RecentActivityManager picks the strategic partner's
    /// helper and equipment grid.
    /// </summary>
    public class RecentActivity : System.Web.UI.UserControl
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected B1DataSource OrderData;
        protected PlaceHolder placeHolderEquipmentGrid;
        protected ASPxGridView orderGrid;
        protected ASPxGridView invoiceGrid;
        protected ASPxGridView paymentGrid;
        protected ASPxGridView deliveryGrid;
        protected ASPxGridView creditsGrid;
        protected ASPxGridView quoteGrid;

        public RecentActivityManager RecentActivityManager { get; private set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            RecentActivityManager = new RecentActivityManager();
            RecentActivityManager.AddUserControl(placeHolderEquipmentGrid, RecentActivityManager.LoadUserControl(Page));
            RecentActivityManager.GetRecentActivityHelperInstance(this).BindOrders(OrderData, log, Request["query"]);
        }
    }
}
