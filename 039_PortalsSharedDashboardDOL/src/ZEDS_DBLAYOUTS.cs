/*
 * Describes one saved layout row in a user-defined table, linking a dashboard ID and a user ID to
 * a layout string. Attributes give the element name that each property maps to.
 */
using B1WebClientAPI.DOL;
using B1WebClientAPI.DOL.Attributes;

namespace Portals.Shared.Dashboard.DOL
{
   public class ZEDS_DBLAYOUTS : UdtObject
    {
       
        public override string UdtName
        {
            get
            {
                return "ZEDS_DBLAYOUTS";
            }
        }
      
        [UdtObjectColumn(ElementName = "Code")]
        public string Code { get; set; }
        [UdtObjectColumn(ElementName = "Name")]
        public string Name { get; set; }
        [UdtObjectColumn(ElementName = "U_DashboardID")]
        public string DashboardID { get; set; }
        [UdtObjectColumn(ElementName = "U_UserID")]
        public string UserID { get; set; }
        [UdtObjectColumn(ElementName = "U_Layout")]
        public string Layout { get; set; }
        /// <summary>
        /// Unlike the properties above, this one has no column attribute.
        /// </summary>
        public string LayoutID { get; set; }


    }
}
