/*
 * Expense status codes; A, N, C, P and NA match ApprovalStatus, and S for Saved and X for Closed
 * are added.
 */
namespace B1ExpensePortal.DOL.Constants
{
    public class ExpenseStatus
    {
        public const string Approved = "A";
        public const string NotApproved = "N";
        public const string Cancelled = "C";
        public const string PendingApproval = "P";
        public const string Saved = "S";
        public const string Closed = "X";
        public const string NoAction = "NA";
    }
}
