/*
 * String helpers for quoting values in text; each returns null or empty input unchanged, so no
 * quotes are added and no exception is thrown.
 */
using System;

namespace melriNex.Objects
{
    public static class ExtensionMethods
    {
        public static string AddSingleQuotes(this string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return string.Format("'{0}'", value);
            }

            return value;
        }

        public static string ReplaceSingleQuotesForQuery(this string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                // Doubles each quote so the value can sit inside a quoted SQL literal: O'Brien
                // becomes O''Brien.
                return value = value.Replace("'", "''");
            }

            return value;
        }

        public static string ReplaceSingleQuotes(this string value, string replaceValue)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return value.Replace("'", replaceValue);
            }

            return value;
        }
    }
}
