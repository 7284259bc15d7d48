using System;
using System.Collections.Generic;
using System.Web.Mvc;
using welnoTra.BLL.Objects;
using welnoTra.BLL.Objects.Dashboard;
using System.Xml.Serialization;
using B1WebClientAPI.MVC.Models;

namespace Portals.Shared.Dashboard.BLL
{
    /// <summary>
    /// Dashboard view data structure
    /// </summary>
    public class DashboardView : IBaseModel
    {
        /// <summary>
        /// Dashboard view root element
        /// </summary>
        protected const string DASHBOARDS = "DASHBOARDS";

        /// <summary>
        /// Determines if the account addon is enabled
        /// </summary>
        public bool isAddOn { get; set; }

        /// <summary>
        /// Determines if zed account is set as admin
        /// </summary>
        public bool isAdmin { get; set; }


        /// <summary>
        /// zedAcc UserName
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Dashboard identifier
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// Dashboard Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Dashboard Display Name
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// User Name associated with the dashboard
        /// </summary>
        public string UserDisplayName { get; set; }

        /// <summary>
        /// Currently displayed dashboard id
        /// </summary>
        public string SelectedDashboard { get; set; }

        /// <summary>
        /// Dashboard filter data structure
        /// </summary>
        public DBFilter DashboardFilter { get; set; }

        /// <summary>
        /// Dashboards layout data structure
        /// </summary>
        public DashboardLayout DefaultLayout { get; set; }

        /// <summary>
        /// Dashboards layout data structure
        /// </summary>
        public DashboardLayout Layout { get; set; }


        /// <summary>
        /// List of Dashboards associated with zedAccount
        /// </summary>
        public IEnumerable<SelectListItem> DashboardList { get; set; }

        /// <summary>
        /// List of Filter Query Results
        /// </summary>
        public List<SelectListItem> FilterQueryResults { get; set; }

        /// <summary>
        /// List of Widgets
        /// </summary>
        public List<Widget> Widgets { get; set; }

        /// <summary>
        /// Dashboard configuration
        /// </summary>
        public DashboardConfig Config { get; set; }

        /// <summary>
        /// Each licence property calls License on every read, so the result is never cached in the
        /// model.
        /// </summary>
        public bool IsCustomerPortalLicensed
        {
            get
            {
                return License.IsCustomerPortalLicensed();
            }
        }

        /// <summary>
        /// Reports the order pad licence, not the customer portal licence.
        /// </summary>
        public bool IsCustomerPortalOrderPadLicensed
        {
            get
            {
                return License.IsOrderPadLicensed();
            }
        }

        public bool IsEmployeePortalLicensed
        {
            get
            {
                return License.IsEmployeePortalLicensed();
            }
        }

        /// <summary>
        /// Currency code for the current user
        /// </summary>
        public string UserCurrencyCode { get; set; }

        /// <summary>
        /// Application ID - for mobile client applications, the android / iOS APP ID, is an alternative to a Client ID, used in-place of client id any application ID must be a Zed BLL recognised item
        /// </summary>
        public string ApplicationId { get; set; }
    }
}
