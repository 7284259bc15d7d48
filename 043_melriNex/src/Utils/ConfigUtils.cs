/*
 * Loads portal settings stored as JSON in a single row of a user table. Each class opens the table
 * through the company's UserTables, looks up its own fixed row key, reads the U_zed_Config field
 * and deserializes it into its config type. A missing row or an empty field yields null rather
 * than an error. The table's COM object is released in finally, whether or not the read succeeds.
 */
using SAPbobsCOM;
using System;
using melriNex.Helpers;
using welnoTra.BLL.Objects;
using welnoTra.BLL.Objects.RestClients;

namespace melriNex.Utils
{
    public class CPConfigUtils
    {
        private const string UDF_ZED_CONFIG = "U_zed_Config";

        /// <summary>
        /// The name is resolved through UDTComplianceHelper on every access, so the table name
        /// comes from that helper rather than from the literal alone.
        /// </summary>
        private static string UDT_PORTAL_CONFIG
        {
            get
            {
                return UDTComplianceHelper.GetUDTPrefix("Z_PORTAL_CONFIG");
            }
        }

        public static CustomerPortalConfig GetCPConfig(Company oCompany)
        {
            CustomerPortalConfig result = null;
            UserTable portalConfig = null;
            try
            {
                string json = string.Empty;
                portalConfig = oCompany.UserTables.Item(UDT_PORTAL_CONFIG);
                // GetByKey returns false when row ZCPCFG1 is absent, which leaves json empty, so
                // the method returns null.
                if(portalConfig.GetByKey("ZCPCFG1")) 
                {
                    json = portalConfig.UserFields.Fields.Item(UDF_ZED_CONFIG).Value.ToString();
                }
            
                if (!string.IsNullOrEmpty(json))
                    result = BaseConfig<CustomerPortalConfig>.Deserialize(json);

                return result;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Releasing the COM object here frees the table handle on both the return path and
                // the exception path.
                if (portalConfig != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(portalConfig);
            }
        }
    }

    public class QPConfigUtils
    {
        private const string UDF_ZED_CONFIG = "U_zed_Config";

        private static string UDT_PORTAL_CONFIG
        {
            get
            {
                return UDTComplianceHelper.GetUDTPrefix("Z_PORTAL_CONFIG");
            }
        }

        public static QueryPortalConfig GetEPConfig(Company oCompany)
        {
            QueryPortalConfig result = null;
            UserTable portalConfig = null;
            try
            {
                string json = string.Empty;
                portalConfig = oCompany.UserTables.Item(UDT_PORTAL_CONFIG);
                // Same flow as GetCPConfig, but for row ZQPCFG1 and the QueryPortalConfig type.
                if(portalConfig.GetByKey("ZQPCFG1")) 
                {
                    json = portalConfig.UserFields.Fields.Item(UDF_ZED_CONFIG).Value.ToString();
                }
            
                if (!string.IsNullOrEmpty(json))
                    result = BaseConfig<QueryPortalConfig>.Deserialize(json);

                return result;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (portalConfig != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(portalConfig);
            }
        }
    }
}
