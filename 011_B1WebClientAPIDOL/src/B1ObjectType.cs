namespace B1WebClientAPI.DOL
{
    /// <summary>
    /// Business object types named as the DI API's BoObjectTypes, valued as their object codes:
    /// the name goes into the enabler's paths (parsed there as BoObjectTypes) and the code into
    /// BOM/BO/AdmInfo/Object.
    /// </summary>
    public enum B1ObjectType
    {
        oInvoices = 13,
        oOrders = 17,
        oPurchaseInvoices = 18,
        oPurchaseOrders = 22,
        oIncomingPayments = 24,
        oContacts = 33,
        oAttachments2 = 221
    }
}
