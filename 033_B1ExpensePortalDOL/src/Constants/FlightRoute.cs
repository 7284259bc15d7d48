/*
 * Flight route codes: R for a return trip, O for one way.
 */
namespace B1ExpensePortal.DOL.Constants
{
    public class FlightRoute
    {
        public const string Return = "R";
        public const string OneWay = "O";
    }
}
