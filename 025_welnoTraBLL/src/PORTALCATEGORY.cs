/*
 * Entity grouping menu entries under a category, with a nullable display order and a parent-menu
 * ID string. PortalMenuList starts empty.
 */
using System;
using System.Collections.Generic;

namespace welnoTra.BLL
{
    public class PORTALCATEGORY
    {

        public PORTALCATEGORY()
        {
            this.PortalMenuList = new HashSet<PORTALMENUMASTER>();
        }

        public string Code { get; set; }
        public string Name { get; set; }
        public Nullable<int> U_MenuOrder { get; set; }
        public string U_PortalParentMenuID { get; set; }
    
        public virtual ICollection<PORTALMENUMASTER> PortalMenuList { get; set; }
    }
}
