/*
 * Codes for where an expense type may be used; ExpenseType defaults to Both.
 */
namespace B1ExpensePortal.DOL.Constants
{
    public class AvailableFor
    {
        public const string Both = "B";
        public const string Claim = "C";
        public const string Request = "R";
    }
}
