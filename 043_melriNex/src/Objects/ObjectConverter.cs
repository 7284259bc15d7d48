/*
 * Lenient number conversions that return 0 for null or unparseable input, because TryParse sets
 * its out value to 0 on failure.
 */
using System;

namespace melriNex.Objects
{
    public static class ObjectConverter
    {
        public static double ConvertToDouble(object value)
        {
            double val = 0;
            if (value != null)
            {
                Double.TryParse(value.ToString(), out val);
            }
            return val;
        }

        public static int ConvertToInt(object value)
        {
            int val = 0;
            if (value != null)
            {
                // A decimal string such as 3.5 fails integer parsing and yields 0, not 3.
                Int32.TryParse(value.ToString(), out val);
            }

            return val;
        }
    }
}
