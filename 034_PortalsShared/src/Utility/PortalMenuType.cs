/*
 * Holds the menu-type codes that IMenuManager.GetMenu accepts to choose which portal's menu to
 * load.
 */
namespace Portals.Shared.Utility
{
    public struct PortalMenuType
    {
        public const string EMPLOYEE = "1001";
        public const string CUSTOMER = "ZPORC001";
        public const string VENDOR = "1002";
        public const string WELCOME = "ZPORCWEL001";
        public const string UNKNOWN = "";
    }
}
