/*
 * Nineteen operation code types valued 0 to 18 by declaration order, and since no member has an
 * explicit value, moving or inserting any line renumbers everything after it.
 */
namespace SAPbobsCOM
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("3EE30303-DA4F-4151-BCAC-C77059279166"), TypeIdentifier("fc8030be-f5d2-4b8e-8f92-44228fe30100", "SAPbobsCOM.OperationCodeTypeEnum")]
    public enum OperationCodeTypeEnum
    {
        /// <summary>
        /// octSummaryInvoicesEntry is 0 and is therefore the value of an unset field.
        /// </summary>
        octSummaryInvoicesEntry,
        octSummaryReceiptsEntry,
        octInvoicewithSeveralVATRates,
        octCorrectionInvoice,
        octDueVATPendingInvoiceIssuance,
        octExpensesIncurredbyTravelAgentforCustomers,
        octSpecialRegulationforVATGroup,
        octSpecialRegulationforGoldInvestment,
        octReverseChargeProcedure,
        octUnsummarizedReceipts,
        octIdentificationofErrorTransactions,
        octTransactionswithEntrepreneursIssuingReceiptsforAgriculturalCompensation,
        octServiceInvoicingbyTravelAgenciesonBehalfofThirdParties,
        octBusinessOfficeRental,
        octSubsidies,
        octIncomingPaymentsforIndustrialandIntellectualPropertyRights,
        octInsuranceTransactions,
        octPurchasesfromTravelAgencies,
        /// <summary>
        /// This last member,
        /// octTransactionsSubjecttoProductionServiceandImportTaxesinCeutaandMelilla, has the value
        /// 18.
        /// </summary>
        octTransactionsSubjecttoProductionServiceandImportTaxesinCeutaandMelilla
    }
}
