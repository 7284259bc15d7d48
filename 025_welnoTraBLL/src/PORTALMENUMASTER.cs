/*
 * Central menu entry entity. It links to a query, a category and a parent menu, and to the
 * role-matrix rows that grant it to roles. Each link exists both as a U_ ID string and as a
 * virtual navigation that Entity Framework can load lazily.
 */
using System;
using System.Collections.Generic;

namespace welnoTra.BLL
{
    public class PORTALMENUMASTER
    {
        public PORTALMENUMASTER()
        {
            this.PortalUserRoleMatrixList = new HashSet<PORTALUSERROLEMATRIX>();
        }

        public string Code { get; set; }
        public string Name { get; set; }
        public Nullable<int> U_MenuOrder { get; set; }
        public string U_DisplayType { get; set; }
        public string U_QueryMasterId { get; set; }
        public string U_CategoryId { get; set; }
        public string U_Description { get; set; }
        public string U_PortalParentMenuID { get; set; }
        public string U_URL { get; set; }
        /// <summary>
        /// U_OpenNew, U_System and U_Licensed are plain strings, not bools, so their values are
        /// handled as text wherever they are read.
        /// </summary>
        public string U_OpenNew { get; set; }
        public string U_System { get; set; }
        public string U_Licensed { get; set; }
        public string U_DefaultView { get; set; }

        public virtual PORTALQUERYMASTER PortalQuery { get; set; }
        public virtual PORTALCATEGORY PortalCategory { get; set; }
        public virtual PORTALPARENTSMENU PortalParent { get; set; }
        public virtual ICollection<PORTALUSERROLEMATRIX> PortalUserRoleMatrixList { get; set; }
    }
}
