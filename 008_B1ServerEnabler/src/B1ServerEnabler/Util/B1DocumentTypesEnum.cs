namespace B1ServerEnabler.Util
{
    /// <summary>
    /// The B1 object types that are marketing documents (the DI API Documents object, with
    /// Document_Lines), named as in BoObjectTypes and valued by their object codes.
    /// </summary>
    public enum B1DocumentTypesEnum
    {
        oInvoices = 13,
        oCreditNotes = 14,
        oDeliveryNotes = 15,
        oReturns = 16,
        oOrders = 17,
        oPurchaseInvoices = 18,
        oPurchaseCreditNotes = 19,
        oPurchaseDeliveryNotes = 20,
        oPurchaseReturns = 21,
        oPurchaseOrders = 22,
        oQuotations = 23,
        oDownPayments = 203,
        oPurchaseDownPayments = 204,
    }
}
