/*
 * Describes an incoming payment for the B1WebClientAPI object mapping through attributes.
 * IncomingPaymentDocument is the header and holds two child collections, Invoices and
 * CreditCardPayments. Each collection's ElementName matches the ElementName in the B1Object
 * attribute of its item class. All three classes declare the same B1ObjectType.oIncomingPayments.
 */
using B1WebClientAPI.DOL;
using B1WebClientAPI.DOL.Attributes;
using System.Collections.Generic;

namespace B1CustomerPortal.objects
{
    /// <summary>
    /// The header element is named "Payments"; both collections below use that name as their
    /// prefix.
    /// </summary>
    [B1Object(B1ObjectType.oIncomingPayments, ElementName = "Payments")]
    public class IncomingPaymentDocument : B1Object {
        [B1ObjectColumn]
        public string DocType { get; set; }
        [B1ObjectColumn]
        public string HandWritten { get; set; }
        [B1ObjectColumn]
        public string DocDate { get; set; }
        [B1ObjectColumn]
        public string DueDate { get; set; }
        [B1ObjectColumn]
        public string CardCode { get; set; }
        [B1ObjectColumn]
        public string Remarks { get; set; }
        [B1ObjectColumn]
        public string DocCurrency { get; set; }


        /// <summary>
        /// Each item is one invoice (or installment) that the payment settles, with the amount in
        /// SumApplied or AppliedFC.
        /// </summary>
        [B1ObjectCollection(ElementName = "Payments_Invoices")]
        public ICollection<IncomingPaymentInvoice> Invoices { get; set; }

        /// <summary>
        /// Each item is one credit card line of the payment; CreditSum carries that line's amount.
        /// </summary>
        [B1ObjectCollection(ElementName = "Payments_CreditCards")]
        public ICollection<IncomingCreditCardPayment> CreditCardPayments { get; set; }
    }

    /// <summary>
    /// Columns here are strings, so amounts and keys must be formatted as text before they are
    /// assigned.
    /// </summary>
    [B1Object(B1ObjectType.oIncomingPayments, ElementName = "Payments_Invoices")]
    public class IncomingPaymentInvoice : B1Object
    {
        [B1ObjectColumn]
        public string DocEntry { get; set; }
        [B1ObjectColumn]
        public string SumApplied { get; set; }
        [B1ObjectColumn]
        public string AppliedFC { get; set; }
        [B1ObjectColumn]
        public string InvoiceType { get; set; }
        [B1ObjectColumn]
        public string DocLine { get; set; }
        [B1ObjectColumn]
        public string DiscountPercent { get; set; }
        [B1ObjectColumn]
        public string InstallmentId { get; set; }
    }

    /// <summary>
    /// Unlike the other classes, this one also has numeric columns: NumOfPayments and
    /// PaymentMethodCode are int, and CreditSum is double.
    /// </summary>
    [B1Object(B1ObjectType.oIncomingPayments, ElementName = "Payments_CreditCards")]
    public class IncomingCreditCardPayment : B1Object
    {
        [B1ObjectColumn]
        public string CreditCard { get; set; }
        [B1ObjectColumn]
        public string CreditCardNumber { get; set; }
        [B1ObjectColumn]
        public string CardValidUntil { get; set; }
        [B1ObjectColumn]
        public string VoucherNum { get; set; }
        [B1ObjectColumn]
        public int NumOfPayments { get; set; }
        [B1ObjectColumn]
        public string FirstPaymentDue { get; set; }
        [B1ObjectColumn]
        public string AdditionalPaymentSum { get; set; }
        [B1ObjectColumn]
        public double CreditSum { get; set; }
        [B1ObjectColumn]
        public string CreditType { get; set; }
        [B1ObjectColumn]
        public string SplitPayments { get; set; }
        [B1ObjectColumn]
        public int PaymentMethodCode { get; set; }
    }
}
