using B1WebClientAPI.DOL;

namespace Portals.Shared.Dashboard.DOL
{
   /// <summary>
   /// One saved layout for a dashboard, kept per user.
   /// </summary>
   public class ZEDS_DBLAYOUTS : UdtObject
    {
       
        /// <summary>
        /// Must match the user-defined table name exactly.
        /// </summary>
        public override string UdtName
        {
            get
            {
                return "ZEDS_DBLAYOUTS";
            }
        }
      
        public string Code { get; set; }
        public string Name { get; set; }
        public string DashboardID { get; set; }
        public string UserID { get; set; }
        public string Layout { get; set; }
        public string LayoutID { get; set; }


    }
}
