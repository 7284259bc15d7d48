/*
 * Top-level menu entity tied to a portal application by U_ApplicationID, with a locale string and
 * the menu entries under it. The entry list starts empty.
 */
using System.Collections.Generic;

namespace welnoTra.BLL
{
    public class PORTALPARENTSMENU
    {
        public PORTALPARENTSMENU()
        {
            this.PortalMenuList = new HashSet<PORTALMENUMASTER>();
        }

        public string Code { get; set; }
        public string Name { get; set; }
        public string U_ApplicationID { get; set; }
        public string U_Locale { get; set; }
    
        public virtual PORTALAPP PortalApplication { get; set; }
        public virtual ICollection<PORTALMENUMASTER> PortalMenuList { get; set; }
    }
}
