/*
 * One- and two-letter approval codes: A, N, C and P for the approval states, plus NA for no action
 * and NR for not required.
 */
namespace B1ExpensePortal.DOL.Constants
{
    public class ApprovalStatus
    {
        public const string Approved = "A";
        public const string NotApproved = "N";
        public const string Cancelled = "C";
        public const string PendingApproval = "P";
        public const string NoAction = "NA";
        public const string NotRequired = "NR";
    }
}
