/*
 * Config row tied to a portal application by U_ApplicationID, with its settings held as text in
 * U_zed_Config.
 */
namespace welnoTra.BLL
{
    public class Z_PORTAL_CONFIG
    { 
        /// <summary>
        /// These constants are compiled into callers, so editing any of them requires rebuilding
        /// every assembly that reads them.
        /// </summary>
        public const string CONFIG_MENU_ENTRY = "ZQPCFG1";
        public const string VP_CONFIG_MENU_ENTRY = "ZVPCFG1";
        public const string CP_CONFIG_MENU_ENTRY = "ZCPCFG1";
        public const string B2B_CONFIG_MENU_ENTRY = "ZB2BCFG1";
        public const string CP_ORDERPAD_CONFIG = "CPZORDERPAD";
        public const string EP_ORDERPAD_CONFIG = "EPZORDERPAD";

        public string Code { get; set; }
        public string Name { get; set; }
        public string U_zed_Config { get; set; }
        public string U_ApplicationID { get; set; }
    }
}
