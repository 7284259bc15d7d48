/*
 * Six named document kinds with explicit integer codes zero through five.
 */
namespace B1CustomerPortal.utility
{
    public enum DocType
    {
        Quote = 0,
        SalesOrder = 1,
        Invoice = 2,
        Delivery = 3,
        Return = 4,
        CreditMemo = 5
    }
}
