/*
 * Join entity granting one menu entry to one role. It holds both the ID strings and navigations to
 * the menu and the role.
 */
namespace welnoTra.BLL
{
    public class PORTALUSERROLEMATRIX
    {
        public const string UDT_NAME = "_PORTALUSERROLEMATRIX";

        public string Code { get; set; }
        public string Name { get; set; }
        public string U_PortalMenuID { get; set; }
        public string U_RoleName { get; set; }

        public virtual PORTALMENUMASTER PortalMenu { get; set; }
        public virtual PORTALUSERROLE UserRole { get; set; }
    }
}
