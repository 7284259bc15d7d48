/*
 * Booking status codes: NR not required, R required, C complete.
 */
namespace B1ExpensePortal.DOL.Constants
{
    public class BookingStatus
    {
        public const string NotRequired = "NR";
        public const string Required = "R";
        public const string Complete = "C";
    }
}
