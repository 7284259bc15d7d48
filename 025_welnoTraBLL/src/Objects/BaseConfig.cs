/*
 * Shared portal settings plus XML round-tripping. The class is a generic base typed on its own
 * derived class (for example CustomerPortalConfig : BaseConfig<CustomerPortalConfig>), so the
 * static Serialize and Deserialize work on the full derived type. Serialize writes an instance
 * through XmlSerializer into memory and decodes the bytes as UTF-8, and Deserialize turns such a
 * string back into T. GetUserCurrency and GetUserCurrencyType resolve a user's currency code
 * against SystemCurrency and ConfiguredCurrencies. Property initializers act as defaults whenever
 * stored XML lacks an element, because XmlSerializer runs the parameterless constructor before
 * reading.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace welnoTra.BLL.Objects
{
    public class BaseConfig<T>: IPortalConfig
    {
        public BaseConfig()
        {
        }
        /// <summary>
        /// Constants are static, so XmlSerializer never writes them into the serialized XML.
        /// </summary>
        public const string EMPLOYEE_PORTAL_CONFIG = "QPWEBCONFIG";
        public const string CUSTOMER_PORTAL_CONFIG = "CUSTCONFIG";
        public const string B2B_CONFIG = "B2BCONFIG";
        public const string CP_ORDERPAD_CONFIG = "CPZORDERPAD";
        public const string EP_ORDERPAD_CONFIG = "EPZORDERPAD";
        public const string VENDOR_PORTAL_CONFIG = "VPWEBCONFIG";
        public const string BRANCH = "BRANCHID";
        public const string PAYMENT_BRANCH = "PAYMENTBRANCHID";

        /// <summary>
        /// SystemCurrency, ConfiguredCurrencies and ConfiguredBranches have no initializer and no
        /// constructor assignment here, so they stay null until assigned or deserialized.
        /// </summary>
        public Currency SystemCurrency { get; set; }

        public List<Currency> ConfiguredCurrencies { get; set; }

        public List<Branch> ConfiguredBranches { get; set; }

        public bool AllowLayoutEdit { get; set; }

        public bool ForgotPassword { get; set; }

        public bool EnableSSO { get; set; }

        public bool DisplayLastViewed { get; set; }

        public string LayoutEditRole { get; set; }

        public string ViewAdminRole { get; set; }

        public string WebPortalAddress { get; set; }

        #region mail related

        public string DefaultFromEmail { get; set; }

        public string SMTP { get; set; }

        public string SMTP_User { get; set; }

        public string SMTP_Password { get; set; }

        public string SMTP_Domain { get; set; }

        public string SMTP_Port { get; set; }

        public bool SMTP_EnableSSL { get; set; }

        public bool SMTP_UseDefaultCredentials { get; set; }

        #endregion

        /// <summary>
        /// Only public read/write members reach the XML, so [XmlIgnore] members such as
        /// CountryState in a derived class are dropped and do not survive a round trip.
        /// </summary>
        public static string Serialize(T config)
        {
            XmlSerializer xs = new XmlSerializer(typeof(T));
            MemoryStream memoryStream = new MemoryStream();

            xs.Serialize(memoryStream, config);

            return Encoding.UTF8.GetString(memoryStream.ToArray());
        }

        /// <summary>
        /// The XML root must match T, and XmlSerializer throws InvalidOperationException on
        /// malformed or mismatched input. The result is built from T's parameterless constructor,
        /// so absent elements keep their constructor defaults.
        /// </summary>
        public static T Deserialize(string xmlConfig)
        {
            XmlSerializer xsDeserialize = new XmlSerializer(typeof(T));
            return (T)xsDeserialize.Deserialize(new StringReader(xmlConfig));
        }

        /// <summary>
        /// Returns the first configured currency whose B1Code equals the code by ordinal,
        /// case-sensitive comparison, and otherwise falls back to SystemCurrency. Example:
        /// ConfiguredCurrencies holds EUR; "EUR" returns that entry, while "GBP" returns
        /// SystemCurrency.
        /// </summary>
        public Currency GetUserCurrency(string userCurrencyCode)
        {
            Currency userCurrency = ConfiguredCurrencies.Find(x => x.B1Code == userCurrencyCode);
            if (userCurrency == null)
                userCurrency = SystemCurrency;
            return userCurrency;
        }

        /// <summary>
        /// "##" is tested first and yields All. Any other code is compared with
        /// SystemCurrency.B1Code. Example: with system code "USD", "USD" gives Local and "CAD"
        /// gives Foreign.
        /// </summary>
        public BPCurrencyType GetUserCurrencyType(string userCurrencyCode)
        {
            if (userCurrencyCode == "##")
                return BPCurrencyType.All;
            else
            {
                if (SystemCurrency.B1Code == userCurrencyCode)
                    return BPCurrencyType.Local;
                else
                    return BPCurrencyType.Foreign;
            }
        }

        /// <summary>
        /// No initializer, so both values start at 0 unless the XML supplies them.
        /// </summary>
        public int PasswordExpireInDays { get; set; }

        public int PasswordHistoryLimit { get; set; }

        public bool IsJalteTo { get; set; }

        public bool JalteToFreightMarkupEnabled { get; set; }

        public bool JalteToTheme { get; set; }

        public bool EnableBrutos { get; set; }

        public bool QuadaviaTheme { get; set; }

        public bool AllowSalesPersonOverride { get; set; }

        public bool DisableLead { get; set; }

        public string AlternateHome { get; set; }

        public bool EnableCCPaymentFees { get; set; }

        public string CCPaymentFeeGLAccountCode { get; set; }

        public string CCPaymentFeeTaxCode { get; set; }

        public string PhoneHome { get; set; }

        public string PortType { get; set; }

        public string CustomPort { get; set; }

        public string ApplicationId { get; set; }

        public string DateFormatType { get; set; }

        public string CustomDateFormat { get; set; }

        public IDPType SelectedIDPType { get; set; } = IDPType.OKTA;

		public bool EnableEmployeeLogin { get; set; }

        public bool DisableReportDecimalFormatting { get; set; }

        public bool EnableQuoteApproval { get; set; }

        public string QuoteApprovalQueryCategory { get; set; }

        public string QuoteApprovalValidationQuery { get; set; }

        public string QuoteApprovalTerms { get; set; }

        public bool EnableOrderApproval { get; set; }

        public string OrderApprovalQueryCategory { get; set; }

        public string OrderApprovalValidationQuery { get; set; }

        public string OrderApprovalTerms { get; set; }

        /// <summary>
        /// The array is never created here, so it is null until assigned or deserialized.
        /// </summary>
        public string[] AttachmentDocTypes { get; set; }

		/// <summary>
		/// The defaults 3 and 5 apply whenever stored XML omits these elements.
		/// </summary>
		public int PasswordMaxLoginAttempts { get; set; } = 3;

		public int PasswordLockoutPeriod { get; set; } = 5;

        public bool UserResetPassword { get; set; } = true;

        /// <summary>
        /// Comma-separated extensions without leading dots. The default lists sixteen of them.
        /// </summary>
        public string SalesUserAttachmentAcceptTypes { get; set; } = "doc,docx,pdf,xls,xlsx,ppt,pptx,mpp,zip,jpg,jpeg,png,gif,tif,tiff,txt";

        /// <summary>
        /// Address and contact limits both default to 150.
        /// </summary>
        public int MaxBPAddressCount { get; set; } = 150;

        public int MaxBPContactCount { get; set; } = 150;
    }
}
