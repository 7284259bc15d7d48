/*
 * Shared string constants for payment command names, the payment-type query parameter and a
 * document-entry key.
 */
using System.Web;

namespace B1CustomerPortal.utility
{
    public class Constants
    {
        public const string CREDITCARD_COMMAND = "CreditCardPayment";
        public const string ACH_COMMAND = "ACHPayment";
        public const string PAYMENT_TYPE_PARAM = "payType";
        /// <summary>
        /// Format template: {0} receives the payment type value.
        /// </summary>
        public const string PAYMENT_PAGE = "Payment.aspx?payType={0}";
        public const string CURRENT_DOC_ENTRY = "CurrentDocEntry";
    }
}
