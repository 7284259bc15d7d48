/*
 * Holds one dashboard filter's settings: its parameter name, label and query text, default start
 * and end dates as strings, the selected value, and two enable flags.
 */
using System.ComponentModel.DataAnnotations;

namespace Portals.Shared.Dashboard.BLL
{
    public class DBFilter
    {
        public string FilterParamName { get; set; }

        public string FilterParamLabel { get; set; }

        public string FilterParamQry { get; set; }

        public string DefStartDate { get; set; }

        public string DefEndDate { get; set; }

        public string SelectedFilter { get; set; }

        public bool FilterEnabled { get; set; }

        public bool DateFilterEnabled { get; set; }
    }
}
