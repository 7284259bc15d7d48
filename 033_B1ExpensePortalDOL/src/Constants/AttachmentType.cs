/*
 * Single-letter attachment type codes; PurchaseOrderType uses the same four letters under the same
 * names.
 */
namespace B1ExpensePortal.DOL.Constants
{
    public class AttachmentType
    {
        public const string Employee = "E";
        public const string Booking = "B";
        public const string Paying = "P";
        public const string Unassigned = "U";
    }
}
