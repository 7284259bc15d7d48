/*
 * Loads JSON configuration objects stored in one user-defined table, where each configuration
 * lives in its own row under a fixed key. Each getter opens a UserTableReader, looks up its row by
 * key, reads the U_zed_Config field and deserializes the text into its target type through
 * BaseConfig. A missing row, or an empty field, makes the getter return null, so callers must
 * handle null. The two order pad getters return the same OrderPadConfig type but read separate
 * rows, one for each portal.
 */
using System.Linq;
using melriNex.Helpers;
using welnoTra.BLL.Objects;

namespace melriNex.Objects.B2B
{
    public class PortalConfig
    {
        private const string UDF_WELTEVIA_CONFIG = "U_zed_Config";

        /// <summary>
        /// Recomputed on every access by passing the base name through
        /// UDTComplianceHelper.GetUDTPrefix, so every getter reads from the same prefixed table.
        /// </summary>
        private static string UDT_PORTAL_CONFIG
        {
            get
            {
                return UDTComplianceHelper.GetUDTPrefix("Z_PORTAL_CONFIG");
            }
        }

        public static CustomerPortalConfig GetPortalConfig(SAPbobsCOM.Company company)
        {
            // Get portal configuration from UDT
            string configjson = string.Empty;

            // The using block disposes the reader on every path, including the early return after
            // deserializing.
            using (UserTableReader tr = new UserTableReader(company))
            {
                var ut = tr.GetUserTable(UDT_PORTAL_CONFIG);
                // A missing key leaves configjson empty, so the method skips deserialization and
                // returns null.
                if (ut.GetByKey("ZCPCFG1"))
                {
                    configjson = ut.UserFields.Fields.Item(UDF_WELTEVIA_CONFIG).Value.ToString();
                }
                if (!string.IsNullOrEmpty(configjson))
                {
                    return BaseConfig<CustomerPortalConfig>.Deserialize(configjson);
                }
            }
            return null;
        }
        public static B2BConfig GetB2BConfig(SAPbobsCOM.Company company)
        {
            // Get B2B configuration from UDT
            string configjson = string.Empty;

            using (UserTableReader tr = new UserTableReader(company))
            {
                var ut = tr.GetUserTable(UDT_PORTAL_CONFIG);
                // Same table as the portal configuration, but a separate row holds the B2B
                // settings.
                if (ut.GetByKey("ZB2BCFG1"))
                {
                    configjson = ut.UserFields.Fields.Item(UDF_WELTEVIA_CONFIG).Value.ToString();
                }
                if (!string.IsNullOrEmpty(configjson))
                {
                    return BaseConfig<B2BConfig>.Deserialize(configjson);
                }
            }
            return null;
        }
        public static OrderPadConfig GetCPOrderPadConfig(SAPbobsCOM.Company company)
        {
            // Get order pad configuration from UDT
            string configjson = string.Empty;

            using (UserTableReader tr = new UserTableReader(company))
            {
                var ut = tr.GetUserTable(UDT_PORTAL_CONFIG);
                // The customer portal order pad row; GetEPOrderPadConfig reads a separate row into
                // the same type.
                if (ut.GetByKey("CPZORDERPAD"))
                {
                    configjson = ut.UserFields.Fields.Item(UDF_WELTEVIA_CONFIG).Value.ToString();
                }
                if (!string.IsNullOrEmpty(configjson))
                {
                    return BaseConfig<OrderPadConfig>.Deserialize(configjson);
                }
            }
            return null;
        }

        public static OrderPadConfig GetEPOrderPadConfig(SAPbobsCOM.Company company)
        {
            // Get order pad configuration from UDT
            string configjson = string.Empty;

            using (UserTableReader tr = new UserTableReader(company))
            {
                var ut = tr.GetUserTable(UDT_PORTAL_CONFIG);
                // Separate key from CPZORDERPAD, so the two portals' order pad settings are stored
                // and changed independently.
                if (ut.GetByKey("EPZORDERPAD"))
                {
                    configjson = ut.UserFields.Fields.Item(UDF_WELTEVIA_CONFIG).Value.ToString();
                }
                if (!string.IsNullOrEmpty(configjson))
                {
                    return BaseConfig<OrderPadConfig>.Deserialize(configjson);
                }
            }
            return null;
        }
    }
}
