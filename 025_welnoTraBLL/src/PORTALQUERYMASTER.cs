/*
 * Entity describing a query used by portal menus. It holds a B1 query name, a nullable B1 ID and
 * category, and cache seconds, plus the menus that use it and its parameter list.
 */
using System;
using System.Collections.Generic;

namespace welnoTra.BLL
{
    public class PORTALQUERYMASTER
    {
        public PORTALQUERYMASTER()
        {
            this.PortalMenuList = new HashSet<PORTALMENUMASTER>();
            this.ParameterList = new HashSet<PORTALQUERYPARAM>();
        }

        public string Code { get; set; }
        public string Name { get; set; }
        public string U_B1QueryName { get; set; }
        /// <summary>
        /// Nullable, so a missing value arrives as null rather than 0.
        /// </summary>
        public Nullable<int> U_SecondsToCache { get; set; }
        public Nullable<int> U_B1QueryID { get; set; }
        public Nullable<int> U_B1QueryCategory { get; set; }
    
        public virtual ICollection<PORTALMENUMASTER> PortalMenuList { get; set; }
        public virtual ICollection<PORTALQUERYPARAM> ParameterList { get; set; }

    }
}
