/*
 * Creates clients for remote portal services from the stored customer portal config. Each
 * InitService reads that config through CPConfigUtils.GetCPConfig, returns null when none is
 * stored, and throws when CustomerPortalAddress is blank. The catalog client is built from the
 * search engine address cut down to scheme, host and port. The template, translation and queries
 * clients use the trimmed portal address. Nothing is cached, so each call reads the user table
 * again.
 */
using SAPbobsCOM;
using System;
using melriNex.Helpers;
using welnoTra.BLL.Objects;
using welnoTra.BLL.Objects.RestClients;

namespace melriNex.Utils
{
    public static class CatalogServiceUtils
    {
        private const string UDF_ZED_CONFIG = "U_zed_Config";

        public static CatalogService InitService(Company SBO_Company)
        {
            string UDT_PORTAL_CONFIG = UDTComplianceHelper.GetUDTPrefix("Z_PORTAL_CONFIG");

            CatalogService result = null;

            CustomerPortalConfig config = CPConfigUtils.GetCPConfig(SBO_Company);
          
            // A null config means no row or empty JSON; callers then get a null service and must
            // check for it.
            if (config != null)
            {
                if (string.IsNullOrWhiteSpace(config.CustomerPortalAddress))
                    throw new Exception("CP Config URL is null or empty");

                // The catalog client also needs the search engine address; a blank one throws
                // before any Uri parsing.
                if (string.IsNullOrWhiteSpace(config.SearchEngineServiceAddress))
                    throw new Exception("CP Config Search Engine Service Address is null or empty");

                // UriKind.Absolute makes a relative or malformed address throw UriFormatException.
                Uri CPUri = new Uri(config.SearchEngineServiceAddress, UriKind.Absolute);
                // Any path, query or fragment is dropped, so an address ending in /api/v1 keeps
                // only scheme, host and port. The port is always written, taking the scheme
                // default when none was given, and AbsoluteUri ends with a slash.
                Uri CPFullUrl = new Uri(string.Format("{0}://{1}:{2}", CPUri.Scheme, CPUri.Host, CPUri.Port), UriKind.Absolute);

                result = new CatalogService(CPFullUrl.AbsoluteUri);
            }

            return result;
        }
    }

    public static class TemplateMetaServiceUtils
    {
        private const string UDF_ZED_CONFIG = "U_zed_Config";

        public static TemplateMetaService InitService(Company SBO_Company)
        {
            string UDT_PORTAL_CONFIG = UDTComplianceHelper.GetUDTPrefix("Z_PORTAL_CONFIG");

            TemplateMetaService result = null;

            CustomerPortalConfig config = CPConfigUtils.GetCPConfig(SBO_Company);

            if (config != null)
            {
                // Whitespace-only addresses also throw here; any other address is passed on after
                // its surrounding spaces are trimmed.
                if (string.IsNullOrWhiteSpace(config.CustomerPortalAddress))
                    throw new Exception("CP Config URL is null or empty");

                string address = (config.CustomerPortalAddress == null ? "http://localhost:4035" : config.CustomerPortalAddress.Trim());

                result = new TemplateMetaService(address);
            }

            return result;
        }
    }

    public static class TranslationServiceUtils
    {
        public static TranslationService InitService(Company SBO_Company, string app = "")
        {
            string UDT_PORTAL_CONFIG = UDTComplianceHelper.GetUDTPrefix("Z_PORTAL_CONFIG");

            TranslationService result = null;

            CustomerPortalConfig config = CPConfigUtils.GetCPConfig(SBO_Company);

            if (config != null)
            {
                if (string.IsNullOrWhiteSpace(config.CustomerPortalAddress))
                    throw new Exception("CP Config URL is null or empty");

                string address = (config.CustomerPortalAddress == null ? "http://localhost:4035" : config.CustomerPortalAddress.Trim());

                result = new TranslationService(address);
            }

            return result;
        }
    }

    public static class QueriesServiceUtils
    {
        public static QueriesService InitService(Company SBO_Company, string app = "")
        {
            string UDT_PORTAL_CONFIG = UDTComplianceHelper.GetUDTPrefix("Z_PORTAL_CONFIG");

            QueriesService result = null;

            CustomerPortalConfig config = CPConfigUtils.GetCPConfig(SBO_Company);

            if (config != null)
            {
                if (string.IsNullOrWhiteSpace(config.CustomerPortalAddress))
                    throw new Exception("CP Config URL is null or empty");

                string address = (config.CustomerPortalAddress == null ? "http://localhost:4035" : config.CustomerPortalAddress.Trim());

                result = new QueriesService(address);
            }

            return result;
        }
    }
}
