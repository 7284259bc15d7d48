using System;
using System.Xml.Serialization;
using B1WebClientAPI.DOL;
using B1WebClientAPI.MVC;
using B1WebClientAPI.MVC.Models;
using welnoTra.BLL;
using welnoTra.BLL.Objects;
using System.Configuration;
using System.Xml.Serialization;

namespace Portals.Shared.Dashboard.BLL
{
    /// <summary>
    /// Dashboard Configuration Class
    /// </summary>
	public class DashboardConfig : BaseConfig
	{
		/// <summary>
		/// Application Culture name
		/// </summary>
		public string CultureName { get; set; }
        /// <summary>
        /// Application ID - for mobile client applications, the android / iOS APP ID, is an alternative to a Client ID, used in-place of client id any application ID must be a Zed BLL recognised item
        /// </summary>
        public string ApplicationId { get; set; }
    }
}
