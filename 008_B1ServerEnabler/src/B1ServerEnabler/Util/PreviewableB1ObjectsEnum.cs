namespace B1ServerEnabler.Util
{
    /// <summary>
    /// The B1 object types the unit of work can preview (uow/preview): the marketing documents,
    /// which are previewed as drafts. Named as in BoObjectTypes.
    /// </summary>
    public enum PreviewableB1ObjectsEnum
    {
        oInvoices = B1DocumentTypesEnum.oInvoices,
        oCreditNotes = B1DocumentTypesEnum.oCreditNotes,
        oDeliveryNotes = B1DocumentTypesEnum.oDeliveryNotes,
        oReturns = B1DocumentTypesEnum.oReturns,
        oOrders = B1DocumentTypesEnum.oOrders,
        oPurchaseInvoices = B1DocumentTypesEnum.oPurchaseInvoices,
        oPurchaseCreditNotes = B1DocumentTypesEnum.oPurchaseCreditNotes,
        oPurchaseDeliveryNotes = B1DocumentTypesEnum.oPurchaseDeliveryNotes,
        oPurchaseReturns = B1DocumentTypesEnum.oPurchaseReturns,
        oPurchaseOrders = B1DocumentTypesEnum.oPurchaseOrders,
        oQuotations = B1DocumentTypesEnum.oQuotations,
        oDownPayments = B1DocumentTypesEnum.oDownPayments,
        oPurchaseDownPayments = B1DocumentTypesEnum.oPurchaseDownPayments,
    }
}
