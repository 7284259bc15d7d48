namespace Portals.Shared.Locale
{
    public static class StringExtensions
    {
        /// <summary>
        /// LocaleHelper.ParseDecimal with 0 for a value that does not parse.
        /// </summary>
        public static decimal ParseDecimal(this string value)
        {
            return LocaleHelper.ParseDecimal(value, 0m);
        }
    }
}
