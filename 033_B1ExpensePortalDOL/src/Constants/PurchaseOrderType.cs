/*
 * Purchase order type codes, using the same four letters and names as AttachmentType.
 */
namespace B1ExpensePortal.DOL.Constants
{
    public class PurchaseOrderType
    {
        public const string Employee = "E";
        public const string Booking = "B";
        public const string Paying = "P";
        public const string Unassigned = "U";
    }
}
