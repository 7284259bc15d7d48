// Stand-in for the DevExpress shared value types (DevExpress.Utils, DevExpress.Data,
// DevExpress.XtraGrid), written from the suite's callers (040, 002).
using System;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }

    public enum FormatType { None, Numeric, DateTime, Custom }

    /// <summary>A value format: a .NET format string ("N", "MMMM" or "{0:0.##}") and its kind.</summary>
    [Serializable]
    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; } = string.Empty;

        /// <summary>Formats a value with FormatString; with no format the plain text is given.</summary>
        public string GetDisplayText(object value)
        {
            return Format(FormatString, value);
        }

        public static string Format(string format, object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return string.Empty;
            }
            if (string.IsNullOrEmpty(format))
            {
                return Convert.ToString(value);
            }
            if (format.Contains("{0"))
            {
                return string.Format(format, value);
            }
            var formattable = value as IFormattable;
            return formattable != null ? formattable.ToString(format, null) : Convert.ToString(value);
        }

        public static bool IsTrue(DefaultBoolean value, bool whenDefault)
        {
            return value == DefaultBoolean.Default ? whenDefault : value == DefaultBoolean.True;
        }
    }
}

namespace DevExpress.Data
{
    public enum SummaryItemType { Sum, Min, Max, Count, Average, Custom, None }

    public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }

    public enum ColumnSortOrder { None, Ascending, Descending }
}

namespace DevExpress.XtraGrid
{
    /// <summary>How a column sorts: by value, by its display text, or through CustomColumnSort.</summary>
    public enum ColumnSortMode { Default, Value, DisplayText, Custom }

    /// <summary>Whether the filter row compares values or display texts.</summary>
    public enum ColumnFilterMode { Value, DisplayText }
}
