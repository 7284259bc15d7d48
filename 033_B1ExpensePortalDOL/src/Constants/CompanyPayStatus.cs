/*
 * Company payment status codes; Failed is F and Cancelled is X, so C here means Complete rather
 * than Cancelled.
 */
namespace B1ExpensePortal.DOL.Constants
{
    public class CompanyPayStatus
    {
        public const string NotRequired = "NR";
        public const string Required = "R";
        public const string Pending = "P";
        public const string Complete = "C";
        public const string Failed = "F";
        public const string Cancelled = "X";
    }
}
