/*
 * Portal application entity with string Code and Name plus product and version columns. It owns
 * the user roles and parent menus that refer to it. Both collections start empty, so new instances
 * need no null checks.
 */
using System.Collections.Generic;

namespace welnoTra.BLL
{
    public class PORTALAPP
    {
        public PORTALAPP()
        {
            this.UserRoleList = new HashSet<PORTALUSERROLE>();
            this.PortalParentsList = new HashSet<PORTALPARENTSMENU>();
        }
    
        public string Code { get; set; }
        public string Name { get; set; }
        public string U_Product { get; set; }
        public string U_Version { get; set; }
    
        public virtual ICollection<PORTALUSERROLE> UserRoleList { get; set; }
        public virtual ICollection<PORTALPARENTSMENU> PortalParentsList { get; set; }
    }
}
