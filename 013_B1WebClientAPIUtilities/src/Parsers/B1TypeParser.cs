/*
 * Converts raw string values into string, int, float or bool: strings pass through unchanged, and
 * the numeric parsers use the current culture, so malformed text throws.
 */
using System;
using B1WebClientAPI.DOL;

namespace B1WebClientAPI.Utilities.Parsers
{
    public class B1TypeParser
    {
        #region Parse

        public static string ParseString(string value)
        {
            return value;
        }

        public static int ParseInt(string value)
        {
            return Int32.Parse(value);
        }

        public static float ParseFloat(string value)
        {
            return float.Parse(value);
        }

        public static bool ParseBool(string value)
        {
            if (value == null)
                throw new ArgumentNullException();
            // ToLower makes the match case-insensitive, so "tYES" and "PSYES" both give true; any
            // value other than the four accepted tokens reaches the FormatException.
            if (value.ToLower() == "tyes" || value.ToLower() == "psyes")
                return true;
            if (value.ToLower() == "tno" || value.ToLower() == "psno")
                return false;
            throw new FormatException();
        }

        #endregion
    }
}
