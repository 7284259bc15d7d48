/*
 * Card gateway settings for one currency, with extra field/value pairs and the accepted cards,
 * each carrying a display order and a fee type and amount. One entry per currency sits in
 * CCGatewayConfiguration's list, where CustomerPortalConfig.GetGatewayForCurrency matches on the
 * Currency property.
 */
using System.Collections.Generic;

namespace welnoTra.BLL.Objects
{
   public class CreditCardConfiguration
    {
        /// <summary>
        /// The constructor does not set Currency, so it is null on a new instance. Such an entry
        /// matches only a null code in GetGatewayForCurrency.
        /// </summary>
        public string Currency { get; set; }
        
        public string Gateway { get; set; }

        public string GatewayURL { get; set; }

        public string MerchantLogin { get; set; }

        public string MerchantPassword { get; set; }

        public string TestMode { get; set; }

        public string Timeout { get; set; }

        public string B1CreditCardPaymentMethod { get; set; }

        /// <summary>
        /// EnableCreditCardPayments and EnableB2BPayments keep the bool default of false.
        /// </summary>
        public bool EnableCreditCardPayments { get; set; }

        public List<CreditCardSpecialFieldElement> SpecialFields { get; set; }

        public List<CreditCardElement> CreditCards { get; set; }

        public string B2BPaymentCaptureMethod { get; set; }

        public bool EnableB2BPayments { get; set; }
        
        /// <summary>
        /// Every string except Currency is emptied and both lists are created, so code walking
        /// SpecialFields or CreditCards needs no null check.
        /// </summary>
        public CreditCardConfiguration()
        {
            Gateway = string.Empty;
            GatewayURL = string.Empty;
            MerchantLogin = string.Empty;
            MerchantPassword = string.Empty;
            TestMode = string.Empty;
            Timeout = string.Empty;
            B1CreditCardPaymentMethod = string.Empty;

            SpecialFields = new List<CreditCardSpecialFieldElement>();
            CreditCards = new List<CreditCardElement>();

            B2BPaymentCaptureMethod = string.Empty;
        }
    }

    public class CreditCardSpecialFieldElement
    {
        public string Field { get; set; }

        public string Value { get; set; }
    }

    public class CreditCardElement
    {
        public string CreditCardCode { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// A plain int with no uniqueness rule, so two cards may share an Order value.
        /// </summary>
        public int Order { get; set; }
        
        public string FEE_TYPE { get; set; }

        /// <summary>
        /// FEE_AMOUNT is a decimal while FEE_TYPE is free text, so interpreting the pair is left to
        /// the reader.
        /// </summary>
        public decimal FEE_AMOUNT { get; set; }
    }
}
