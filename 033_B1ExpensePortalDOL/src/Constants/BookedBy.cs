/*
 * Booking codes: C when the company books, E when the employee does.
 */
namespace B1ExpensePortal.DOL.Constants
{
    public class BookedBy
    {
        public const string Company = "C";
        public const string Employee = "E";
    }
}
