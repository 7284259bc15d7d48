/*
 * Customer portal configuration built on BaseConfig<CustomerPortalConfig>, which adds XML
 * Serialize/Deserialize and the currency helpers. The constructor sets defaults for shared base
 * properties and local flags, and it creates each nested configuration object declared in this
 * class. These values persist as defaults when deserialized XML lacks an element.
 * GetGatewayForCurrency selects a card gateway entry from CCGatewayConfig using an exact currency
 * match. It falls back to SystemCurrency only for the "##" code. CountryState is excluded from the
 * XML and exists only in memory.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace welnoTra.BLL.Objects
{
    public class CustomerPortalConfig : BaseConfig<CustomerPortalConfig>
    {
        /// <summary>
        /// SSOEnabled is separate from the base EnableSSO, so setting one does not change the
        /// other.
        /// </summary>
        public bool SSOEnabled { get; set; }

        public string SSOToken { get; set; }

        public string SSOURL { get; set; }
        
        public string AttachmentFolderPath { get; set; }

        public string AttachmentFileURL { get; set; }

        public string TransactionFolderPath { get; set; }
        
        /// <summary>
        /// EnableMultiLanguage and MultiLanguageEnabled are distinct properties. The constructor
        /// sets only EnableMultiLanguage.
        /// </summary>
        public bool EnableMultiLanguage { get; set; }

        public string DefaultUserLanguageID { get; set; }

        public string DefaultUserLanguage { get; set; }

        public bool EnableDistributorLogin { get; set; }

        public string DistLoginQueryCategory { get; set; }

        public string DistLoginQuery { get; set; }

        public bool EnableStatementAddress { get; set; }

        public string StatementAddressType { get; set; }

        public string StatementAddress { get; set; }

        public string StatementAddressQueryCategory { get; set; }

        public string StatementAddressQuery { get; set; }

        public bool OverrideDefaultFrom { get; set; }

        public string PaymentFromEmail { get; set; }

        public string OrderPadFromEmail { get; set; }

        public string ServiceCallFromEmail { get; set; }

        public string CustomerPortalAddress { get; set; }

        public string SearchEngineServiceAddress { get; set; }

        public string SearchEngineServiceToken { get; set; }

        public string LuceneApiBasePath { get; set; }

        public bool MultiLanguageEnabled { get; set; }

        #region payments

        public bool EnablePayOnAccount { get; set; }

        public bool EnableACHPayments { get; set; }

        public bool NotifyUserOfPayment { get; set; }

        public bool NotifyAccOfPayment { get; set; }

        public string AccountingEmail { get; set; }

        public bool AllowPayingQuotes { get; set; }

        public bool AllowPartialPayment { get; set; }

        public CCGatewayConfiguration CCGatewayConfig { get; set; }

        public bool HasBoyum { get; set; }

        /// <summary>
        /// First looks for an entry whose Currency equals the code exactly. Failing that, "##" maps
        /// to the entry for SystemCurrency.B1Code, and any other code returns null. Example:
        /// entries USD and CAD with system currency CAD; "USD" gives USD, "##" gives CAD, and "EUR"
        /// gives null.
        /// </summary>
        public CreditCardConfiguration GetGatewayForCurrency(string currencyCode)
        {
            var ccConfig = CCGatewayConfig.CCreditCardConfiguration.Find(x => x.Currency == currencyCode);

            if (ccConfig != null)
                return CCGatewayConfig.CCreditCardConfiguration.Find(x => x.Currency == currencyCode);

            // SystemCurrency is read only on this branch, so a lookup for another code never
            // touches it.
            if (currencyCode == "##")
            {
                var systemCurrencyConfig = CCGatewayConfig.CCreditCardConfiguration.Find(x => x.Currency == SystemCurrency.B1Code);

                if (systemCurrencyConfig != null)
                    return CCGatewayConfig.CCreditCardConfiguration.Find(x => x.Currency == SystemCurrency.B1Code);

                return null;
            }
                
            return null;
        }

        public MCCountryConfiguration MCCountryConfig { get; set; }

        public bool UseAllB1CountriesForPayments { get; set; }

        public ACHConfiguration ACHConfig { get; set; }
        #endregion

        #region order pad
        public ShipProviderConfiguration ShipConfig { get; set; }
        #endregion
        
        public SSOConfiguration SSOConfig { get; set; }

        public UploadConfig UploadConfig { get; set; }

        /// <summary>
        /// XmlSerializer cannot handle Dictionary types, and this attribute keeps the property out
        /// of Serialize and Deserialize. After deserialization it holds the empty dictionary from
        /// the constructor.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, Country> CountryState { get; set; }

        public bool DefaultPriceConfigforQuote { get; set; }

        public bool EnableServiceAttachments { get; set; }

        public bool NotifyUserServiceCalls { get; set; }

        public bool NotifyDeskServiceCalls { get; set; }

        public string ServiceDeskEmail { get; set; }

        public bool EnableXSLTProcessingSC { get; set; }

        public string WelcomeText { get; set; }

        public string WelcomeLink { get; set; }

        public string PageTitle { get; set; }

        public string PageHeader { get; set; }

        public string WelcomeImage { get; set; }

        /// <summary>
        /// QuantityDecimals and PercentDecimals have no initializer, so both default to 0.
        /// </summary>
        public int QuantityDecimals { get; set; }

        public int PercentDecimals { get; set; }

        public string HybridAddonPassword { get; set; }

        public JalteToConfiguration JalteToConfig { get; set; }

        public QuickAddConfiguration QuickAddConfig { get; set; }

        public PluginConfiguration PluginConfig { get; set; }

        public SSOWSConfiguration SSOWSConfig { get; set; }
        
        /// <summary>
        /// XmlSerializer calls this constructor before reading, so every value set here becomes the
        /// fallback for a missing XML element.
        /// </summary>
        public CustomerPortalConfig()
        {
            // ForgotPassword, AllowLayoutEdit, LayoutEditRole, the SMTP settings and
            // DefaultFromEmail are base-class properties. The defaults here apply only to customer
            // portal instances.
            ForgotPassword = true;

            AllowLayoutEdit = false;

            LayoutEditRole = "EditLayout";

            AttachmentFolderPath = string.Empty;

            AttachmentFileURL = string.Empty;

            SSOEnabled = false;

            EnableDistributorLogin = false;

            DistLoginQueryCategory = string.Empty;

            DistLoginQuery = string.Empty;

            EnableStatementAddress = false;

            StatementAddressType = string.Empty;

            StatementAddress = string.Empty;

            StatementAddressQueryCategory = string.Empty;

            StatementAddressQuery = string.Empty;

            EnableMultiLanguage = false;
            
            DefaultFromEmail = string.Empty;

            OverrideDefaultFrom = false;

            PaymentFromEmail = string.Empty;

            OrderPadFromEmail = string.Empty;

            ServiceCallFromEmail = string.Empty;

            SMTP = string.Empty;

            SMTP_User = string.Empty;

            SMTP_Password = string.Empty;

            SMTP_Domain = string.Empty;

            SMTP_Port = string.Empty;

            SMTP_EnableSSL = false;

            SMTP_UseDefaultCredentials = false;

            // Pay-on-account, payment notifications and ACH payments all start enabled.
            EnablePayOnAccount = true;

            NotifyUserOfPayment = true;

            NotifyAccOfPayment = true;

            AccountingEmail = string.Empty;

            EnableACHPayments = true;

            EnableServiceAttachments = true;

            DefaultPriceConfigforQuote = false;

            NotifyUserServiceCalls = false;

            NotifyDeskServiceCalls = false;

            ServiceDeskEmail = string.Empty;

            EnableXSLTProcessingSC = true;

            // Nested objects are created up front so paths such as ACHConfig.SpecialFields or
            // ShipConfig.Providers start non-null.
            ACHConfig = new ACHConfiguration();
            
            CountryState = new Dictionary<string, Country>();

            ShipConfig = new ShipProviderConfiguration();
            
            SSOConfig = new SSOConfiguration();
            
            SSOWSConfig = new SSOWSConfiguration();

            UploadConfig = new UploadConfig();

            MCCountryConfig = new MCCountryConfiguration();

            // Starts true, unlike most flags in this constructor.
            UseAllB1CountriesForPayments = true;
            
            CCGatewayConfig = new CCGatewayConfiguration();

            PageHeader = string.Empty;

            PageTitle = string.Empty;

            WelcomeLink = string.Empty;

            WelcomeText = string.Empty;

            WelcomeImage = string.Empty;

            HasBoyum = false;

            JalteToConfig = new JalteToConfiguration();

            QuickAddConfig = new QuickAddConfiguration();

            // PluginConfiguration has no constructor of its own, so PluginConfig.Plugins is still
            // null after this line.
            PluginConfig = new PluginConfiguration();
        }
    }
}
