/*
 * Role entity for one portal application, with a system-role string and the matrix rows that link
 * it to menu entries.
 */
using System.Collections.Generic;

namespace welnoTra.BLL
{
    public class PORTALUSERROLE
    {
        /// <summary>
        /// This is a const, so its value is compiled into every caller, and changing it needs those
        /// callers rebuilt.
        /// </summary>
        public const string UDT_NAME = "_PORTALUSERROLES";

        public PORTALUSERROLE()
        {
            this.PortalUserRoleMatrixList = new HashSet<PORTALUSERROLEMATRIX>();
        }

        public string Code { get; set; }
        public string Name { get; set; }
        public string U_ApplicationID { get; set; }
        public string U_SystemRole { get; set; }
    
        public virtual PORTALAPP PortalApplication { get; set; }
        public virtual ICollection<PORTALUSERROLEMATRIX> PortalUserRoleMatrixList { get; set; }
    }
}
