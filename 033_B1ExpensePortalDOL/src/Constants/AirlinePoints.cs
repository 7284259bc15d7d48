/*
 * String constants for airline points programmes, with None as the value for no programme.
 */
namespace B1ExpensePortal.DOL.Constants
{
    public class AirlinePoints
    {
        public const string Aeroplan = "Areoplan";
        public const string SkyMiles = "SkyMiles";
        public const string AirMiles = "AirMiles";
        public const string None = "None";
    }
}
