/*
 * Configuration for the query portal, built on BaseConfig<QueryPortalConfig> for the shared
 * settings, XML round-tripping and currency helpers. It adds order and quote pad options, discount
 * limits, expense request and claim approval flags with their amounts, GL segment/dimension
 * mapping rules, and several sign-on configurations. The constructor fixes defaults for part of
 * these and creates the nested objects. Members it does not touch keep language defaults: null
 * strings, false flags and zero numbers.
 */
using System;
using System.Collections.Generic;

namespace welnoTra.BLL.Objects
{
    public class QueryPortalConfig : BaseConfig<QueryPortalConfig>
    {
        /// <summary>
        /// Because XmlSerializer runs this constructor first, these values remain whenever the
        /// stored XML omits an element.
        /// </summary>
        public QueryPortalConfig()
		{
            OrderPadOrderType = "ORDR";
            // Custom addresses, discounting and the order pad start allowed, while the quote pad
            // starts off.
            AllowCustomAddress = true;
            AllowDiscounting = true;
            AllowOrderPad = true;
            AllowQuotePad = false;
            NotifyInsideSales = false;
            NotifySalesEmployee = false;
            InsideSalesEmail = string.Empty;
            // Both discount limits start at 0.0m.
            MaximumOrderDiscount = 0.0m;
            MaximumLineDiscount = 0.0m;
            // ExpenseGLMapping and the sign-on and plugin objects are created so their first level
            // is non-null. PluginConfig.Plugins still starts null.
            ExpenseGLMapping = new GLMapping();
            AllowProjectTrackSupp = false;
            GLAMethodSimple = false;
            GLAMethodGLSeg = false;
            GLAMethodCCDim = false;
            AllowCreditCardImp = false;
            AllowCCEndUser = false;
            // Both flags start false and QueryNextCardCode empty. SeriesNextCardCode has no
            // assignment, so it keeps 0.
            UseQueryNextCardCode = false;
            QueryNextCardCode = string.Empty;
            SendEmailWhenTaskAssigned = false;
            MapQuestAPIKey = string.Empty;
            UseSeriesNextCardCode = false;
            SSOConfig = new SSOConfiguration();
            Office365Config = new Office365Configuration();
            SSOWSConfig = new SSOWSConfiguration();
            PluginConfig = new PluginConfiguration();
		}

        /// <summary>
        /// ApprovalEmailAddress, RejectedEmailAddress and ApprovedEmailAddress are not set by the
        /// constructor and stay null until deserialized or assigned.
        /// </summary>
        public string ApprovalEmailAddress { get; set; }

        public string RejectedEmailAddress { get; set; }

        public string ApprovedEmailAddress { get; set; }

        public bool AllowCustomAddress { get; set; }

        public bool AllowDiscounting { get; set; }

        public bool AllowOrderPad { get; set; }

        public bool AllowQuotePad { get; set; }

        public decimal MaximumLineDiscount { get; set; }

        public decimal MaximumOrderDiscount { get; set; }

        public bool NotifySalesEmployee { get; set; }

        public bool NotifyInsideSales { get; set; }

        public string InsideSalesEmail { get; set; }

        public string OrderPadOrderType { get; set; }

        public PluginConfiguration PluginConfig { get; set; }

        //EXPENSE REQUEST

        public bool NotifyApprover { get; set; }

        public string ApproverEmail { get; set; }

        public bool AllowExpenseRequest { get; set; }

        public bool RequireMMRApproval { get; set; }

        public bool RequireMgrRApproval { get; set; }

        //EXPENSE CLAIM

        public bool AllowExpenseClaims { get; set; }

        public bool RequireMMCApproval { get; set; }

        public bool RequireMgrCApproval { get; set; }

        //COMPANY SPONSORED CREDIT CARD
        public bool AllowCompCreditCards { get; set; }

        /// <summary>
        /// The four approval amounts are decimals with no default beyond 0.
        /// </summary>
        public decimal MgrRApprovalAmnt { get; set; }

        public decimal MMRApprovalAmnt { get; set; }

        public decimal MgrCApprovalAmnt { get; set; }

        public decimal MMCApprovalAmnt { get; set; }

        public bool AllowProjectTrackSupp { get; set; }

        public bool GLAMethodSimple { get; set; }

        public bool GLAMethodGLSeg { get; set; }

        public bool GLAMethodCCDim { get; set; }

        public bool AllowCreditCardImp { get; set; }

        public bool AllowCCEndUser { get; set; }

        public bool UseQueryNextCardCode { get; set; }

        public string QueryNextCardCode { get; set; }

        public bool UseSeriesNextCardCode { get; set; }

        public int SeriesNextCardCode { get; set; }

        public bool SendEmailWhenTaskAssigned { get; set; }

        public string MapQuestAPIKey { get; set; }

        public bool EnableSignatureCapture { get; set; }

        public bool EnableAcceptCashOnDelivery { get; set; }

        public string ActivityType { get; set; }

        public string DefaultSubject { get; set; }

        public string ScheduleQueryCategory { get; set; }

        public string ScheduleQuery { get; set; }

        public bool AllowImpersonation { get; set; }

        /// <summary>
        /// Office365Config and SSOConfig are separate objects, and each is created in the
        /// constructor.
        /// </summary>
        public SSOConfiguration SSOConfig { get; set; }

        public Office365Configuration Office365Config { get; set; }

        public SSOWSConfiguration SSOWSConfig { get; set; }

        public GLMapping ExpenseGLMapping { get; set; }

        #region Inner Classes

        /// <summary>
        /// Holds the segment/dimension mapping rules as a list created empty in the constructor.
        /// </summary>
        public class GLMapping
        {
            public List<SegDimMappingRuleElement> SegDimMappingRule { get; set; }

            public GLMapping()
            {
                SegDimMappingRule = new List<SegDimMappingRuleElement>();
            }
        }

        /// <summary>
        /// The RULE_TYPE_* constants give the rule names as text, and being static they are not
        /// serialized.
        /// </summary>
        public class SegDimMappingRuleElement
        {
            public const string RULE_TYPE_PROMPT = "Prompt";

            public const string RULE_TYPE_FROM_USER = "From User";

            public const string RULE_TYPE_FROM_TYPE = "From Type";

            public const string RULE_TYPE_IGNORE = "Ignore";

            public const string RULE_TYPE_FIXED = "Fixed";

            public string Code { get; set; }

            public string Type { get; set; }

            public string SegDim { get; set; }

            public string Source { get; set; }

            /// <summary>
            /// Rule is a plain string, so nothing here limits it to the RULE_TYPE_* values, and
            /// matching against them is case-sensitive if done with ==.
            /// </summary>
            public string Rule { get; set; }

            public string Value { get; set; }
        }
        #endregion

    }
}
