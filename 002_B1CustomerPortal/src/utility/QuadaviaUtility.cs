/*
 * Exposes theme switches from the portal configuration and fixed lists naming currency and hidden
 * columns. UsingCustoms reads its flags from Global.CustomerPortalConfig on each access, and
 * QuadaviaUtility builds a new list on every call, so callers may change a returned list without
 * affecting later calls.
 */
using System.Collections.Generic;
using welnoTra.BLL.Objects;

namespace B1CustomerPortal.utility
{
    /// <summary>
    /// Utility for Quadavia custom needs only.
    /// </summary>
    public static class UsingCustoms
    {
        public static bool Quadavia
            => Global.CustomerPortalConfig.QuadaviaTheme;
        public static bool jalteTo
            => Global.CustomerPortalConfig.JalteToTheme;
        /// <summary>
        /// True when either theme flag is set, and false only when both are off.
        /// </summary>
        public static bool Any
            => Quadavia || jalteTo;
    }

    public static class QuadaviaUtility
    {
        /// <summary>
        /// A fixed category path, with no language suffix added.
        /// </summary>
        public static string DefaultQueryCategory => "Quadavia/";

        public static List<string> GetCurrencyColumnNames()
        {
            return new List<string>() {
                             "ITM1_Price",
                             "Total"
            };
        }

        public static List<string> GetHiddenColumnNames()
        {
            return new List<string>() {
                "ServiceContract",
                "SalesOrderCoverBy",
                "EQAddress",
                "OINS_manufSN",
                "OINS_internalSN",
                "OINS_itemName",
                "OINS_instLction",
                "HasActiveContract",
                "ZSS_GET_QUADAVIA_Dimension_Info_CC1",
                "ZSS_GET_QUADAVIA_Dimension_Info_CC2",
                "ZSS_GET_QUADAVIA_Dimension_Info_CC3",
                "OITM_ItmsGrpCod",
                "OINS_U_shipTo"
            };
        }
    }
}
