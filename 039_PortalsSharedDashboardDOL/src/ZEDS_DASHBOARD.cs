/*
 * Describes one dashboard record in a user-defined table: its display text, default date range and
 * layout, and the name, label and query of a filter parameter, all held as plain strings.
 */
using B1WebClientAPI.DOL;

namespace Portals.Shared.Dashboard.DOL
{
   public class ZEDS_DASHBOARD : UdtObject
    {
       
        public override string UdtName
        {
            get
            {
                return "ZEDS_DASHBOARD";
            }
        }
      
        public string Code { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        /// <summary>
        /// Both default dates are strings, and nothing here parses or checks their format.
        /// </summary>
        public string DefaultStartDate { get; set; }
        public string DefaultEndDate { get; set; }
        public string DefaultLayoutID { get; set; }
        public string FilterParamName { get; set; }
        public string FilterParamLabel { get; set; }
        public string FilterParamQry { get; set; }

    }
}
