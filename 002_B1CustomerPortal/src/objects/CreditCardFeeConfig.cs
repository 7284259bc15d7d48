/*
 * Holds the constants and the switches for credit card payment fees. Enabled, GLAccountCode and
 * TaxCode read Global.CustomerPortalConfig on every access, so they reflect the configuration as
 * it is at that moment.
 */
using welnoTra.BLL.Objects;

namespace B1CustomerPortal.objects
{
    public class CreditCardFeeConfig
    {
        public const string CC_FEE_TYPE_FIXED = "FIXED";
        public const string CC_FEE_TYPE_PERCENT = "PERCENTAGE";

        public const string CC_FEE_AMT_SESSION_KEY = "CREDIT_CARD_FEE_AMT";
        public const string CC_PAY_AMT_SESSION_KEY = "CREDIT_CARD_PAY_AMT";

        public static bool Enabled => Global.CustomerPortalConfig.EnableCCPaymentFees;
        public static string GLAccountCode => Global.CustomerPortalConfig.CCPaymentFeeGLAccountCode;
        public static string TaxCode => Global.CustomerPortalConfig.CCPaymentFeeTaxCode;
    }
}
