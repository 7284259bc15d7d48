// Stand-in for the SAP Business One DI API (SAPbobsCOM): the enums the callers use that the
// first commit has no copy of. Object type numbers are the object codes a company database
// stores (ObjType), so (int)BoObjectTypes.oInvoices is 13.
namespace SAPbobsCOM
{
    public enum BoObjectTypes
    {
        oBusinessPartners = 2,
        oItems = 4,
        oSpecialPrices = 7,
        oInvoices = 13,
        oCreditNotes = 14,
        oDeliveryNotes = 15,
        oReturns = 16,
        oOrders = 17,
        oPurchaseInvoices = 18,
        oPurchaseOrders = 22,
        oQuotations = 23,
        oIncomingPayments = 24,
        oJournalVouchers = 28,
        oStockTakings = 31,
        oBankPages = 42,
        oAlternateCatNum = 73,
        oDrafts = 112,
        oSalesTaxAuthorities = 126,
        oQueryCategories = 134,
        oAccountSegmentationCategories = 143,
        oUserFields = 152,
        oUserTables = 153,
        oPickLists = 156,
        oUserQueries = 160,
        oEmployeesInfo = 171,
        oUserKeys = 190,
        oDynamicSystemStrings = 193,
        oUserObjectsMD = 206,
        oAttachments2 = 221,
        BoRecordset = 300,
        BoBridge = 305,
    }

    public enum BoDataServerTypes
    {
        dst_MSSQL2005 = 4,
        dst_MSSQL2008 = 6,
        dst_MSSQL2012 = 7,
        dst_MSSQL2014 = 8,
        dst_HANADB = 9,
        dst_MSSQL2016 = 10,
        dst_MSSQL2017 = 11,
        dst_MSSQL2019 = 15,
    }

    public enum BoSuppLangs
    {
        ln_English = 3,
    }

    /// <summary>Field sub-types; each value is the character a company database stores (CUFD.EditType).</summary>
    public enum BoFldSubTypes
    {
        st_None = 0,
        st_Phone = '#',
        st_Percentage = '%',
        st_Link = 'B',
        st_Measurement = 'M',
        st_Price = 'P',
        st_Quantity = 'Q',
        st_Rate = 'R',
        st_Sum = 'S',
        st_Time = 'T',
    }
}
