// Stand-in for DevExpress internals (DevExpress.Web.Internal), written from the suite's callers:
// how the controls read their data source (DataTable, DataView, DataSet, lists of objects) and how a
// filter criteria string ("Contains([Name], 'abc') And [Total] > 10") is read and applied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace DevExpress.Web.Internal
{
    public static class DataHelper
    {
        /// <summary>The rows of a data source in their list order (DataRowView for tables).</summary>
        public static List<object> GetRows(object dataSource)
        {
            var rows = new List<object>();
            if (dataSource == null)
            {
                return rows;
            }
            if (dataSource is DataSet)
            {
                var set = (DataSet)dataSource;
                dataSource = set.Tables.Count > 0 ? set.Tables[0] : null;
            }
            if (dataSource is IListSource)
            {
                dataSource = ((IListSource)dataSource).GetList();
            }
            var items = dataSource as IEnumerable;
            if (items == null || dataSource is string)
            {
                rows.Add(dataSource);
                return rows;
            }
            foreach (var item in items)
            {
                rows.Add(item);
            }
            return rows;
        }

        /// <summary>The field names a source offers, in order (table columns or public properties).</summary>
        public static List<string> GetFieldNames(object dataSource)
        {
            var names = new List<string>();
            if (dataSource is DataSet && ((DataSet)dataSource).Tables.Count > 0)
            {
                dataSource = ((DataSet)dataSource).Tables[0];
            }
            var table = dataSource as DataTable ?? (dataSource as DataView)?.Table;
            if (table != null)
            {
                foreach (DataColumn column in table.Columns)
                {
                    names.Add(column.ColumnName);
                }
                return names;
            }
            var rows = GetRows(dataSource);
            if (rows.Count > 0 && rows[0] != null)
            {
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(rows[0]))
                {
                    names.Add(property.Name);
                }
            }
            return names;
        }

        /// <summary>The value of a field of one row, or null when the row has no such field.</summary>
        public static object GetValue(object row, string fieldName)
        {
            if (row == null || string.IsNullOrEmpty(fieldName))
            {
                return null;
            }
            var rowView = row as DataRowView;
            if (rowView != null)
            {
                row = rowView.Row;
            }
            var dataRow = row as DataRow;
            if (dataRow != null)
            {
                return dataRow.Table.Columns.Contains(fieldName) ? dataRow[fieldName] : null;
            }
            var dictionary = row as IDictionary;
            if (dictionary != null)
            {
                return dictionary.Contains(fieldName) ? dictionary[fieldName] : null;
            }
            var property = TypeDescriptor.GetProperties(row).Find(fieldName, true);
            return property == null ? null : property.GetValue(row);
        }

        public static void SetValue(object row, string fieldName, object value)
        {
            var rowView = row as DataRowView;
            var dataRow = rowView != null ? rowView.Row : row as DataRow;
            if (dataRow != null)
            {
                dataRow[fieldName] = value ?? DBNull.Value;
                return;
            }
            var property = TypeDescriptor.GetProperties(row).Find(fieldName, true);
            if (property != null)
            {
                property.SetValue(row, value);
            }
        }

        public static bool IsNull(object value)
        {
            return value == null || value == DBNull.Value;
        }

        /// <summary>Compares two values: numbers and dates by value, anything else by text ignoring case.</summary>
        public static int Compare(object a, object b)
        {
            if (IsNull(a) || IsNull(b))
            {
                return (IsNull(a) ? 0 : 1) - (IsNull(b) ? 0 : 1);
            }
            if (IsNumber(a) || IsNumber(b))
            {
                decimal x, y;
                if (TryDecimal(a, out x) && TryDecimal(b, out y))
                {
                    return x.CompareTo(y);
                }
            }
            if (a is DateTime || b is DateTime)
            {
                DateTime x, y;
                if (TryDate(a, out x) && TryDate(b, out y))
                {
                    return x.CompareTo(y);
                }
            }
            if (a.GetType() == b.GetType() && a is IComparable && !(a is string))
            {
                return ((IComparable)a).CompareTo(b);
            }
            return string.Compare(Convert.ToString(a, CultureInfo.CurrentCulture), Convert.ToString(b, CultureInfo.CurrentCulture), StringComparison.CurrentCultureIgnoreCase);
        }

        private static bool IsNumber(object value)
        {
            return value is int || value is long || value is short || value is byte || value is decimal || value is double || value is float;
        }

        private static bool TryDecimal(object value, out decimal result)
        {
            if (IsNumber(value))
            {
                try
                {
                    result = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
                    return true;
                }
                catch (OverflowException)
                {
                    result = 0;
                    return false;
                }
            }
            return decimal.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out result)
                || decimal.TryParse(Convert.ToString(value), NumberStyles.Any, CultureInfo.CurrentCulture, out result);
        }

        private static bool TryDate(object value, out DateTime result)
        {
            if (value is DateTime)
            {
                result = (DateTime)value;
                return true;
            }
            return DateTime.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.None, out result)
                || DateTime.TryParse(Convert.ToString(value), out result);
        }
    }

    /// <summary>
    /// A filter criteria in the control's text form: operands [Field], 'text', numbers and #date#;
    /// operators = &lt;&gt; &gt; &gt;= &lt; &lt;= Like; functions Contains, StartsWith, EndsWith,
    /// IsNull; joined by And, Or, Not and brackets.
    /// </summary>
    public class CriteriaFilter
    {
        private readonly List<string> tokens;
        private int position;
        private readonly Func<Func<string, object>, bool> predicate;

        private CriteriaFilter(string criteria)
        {
            tokens = Tokenize(criteria);
            predicate = tokens.Count == 0 ? (r => true) : ParseOr();
            if (position < tokens.Count)
            {
                throw new FormatException("Unexpected '" + tokens[position] + "' in filter: " + criteria);
            }
        }

        /// <summary>Reads a criteria string; an empty one lets every row through.</summary>
        public static CriteriaFilter Parse(string criteria)
        {
            return new CriteriaFilter(criteria ?? string.Empty);
        }

        /// <summary>True when the row, read field by field through getValue, meets the criteria.</summary>
        public bool Fits(Func<string, object> getValue)
        {
            return predicate(getValue);
        }

        /// <summary>The text of one filter-row condition on a field, e.g. StartsWith([Name], 'A').</summary>
        public static string Build(string fieldName, AutoFilterCondition condition, object value)
        {
            string field = "[" + fieldName + "]";
            string operand = Literal(value);
            switch (condition)
            {
                case AutoFilterCondition.BeginsWith: return "StartsWith(" + field + ", " + operand + ")";
                case AutoFilterCondition.EndsWith: return "EndsWith(" + field + ", " + operand + ")";
                case AutoFilterCondition.Contains: return "Contains(" + field + ", " + operand + ")";
                case AutoFilterCondition.DoesNotContain: return "Not Contains(" + field + ", " + operand + ")";
                case AutoFilterCondition.Like: return field + " Like " + operand;
                case AutoFilterCondition.NotEqual: return field + " <> " + operand;
                case AutoFilterCondition.Greater: return field + " > " + operand;
                case AutoFilterCondition.GreaterOrEqual: return field + " >= " + operand;
                case AutoFilterCondition.Less: return field + " < " + operand;
                case AutoFilterCondition.LessOrEqual: return field + " <= " + operand;
                default: return field + " = " + operand;
            }
        }

        public static string Literal(object value)
        {
            if (value is DateTime)
            {
                return "#" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "#";
            }
            if (value is int || value is long || value is decimal || value is double)
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            return "'" + Convert.ToString(value).Replace("'", "''") + "'";
        }

        private static List<string> Tokenize(string text)
        {
            var list = new List<string>();
            var pattern = new Regex(@"\s*(\[[^\]]*\]|'(?:[^']|'')*'|#[^#]*#|<>|!=|>=|<=|[=<>(),]|[A-Za-z_][A-Za-z0-9_]*|-?\d+(?:\.\d+)?)");
            int index = 0;
            while (index < text.Length)
            {
                var match = pattern.Match(text, index);
                if (!match.Success || match.Index != index)
                {
                    if (text.Substring(index).Trim().Length == 0)
                    {
                        break;
                    }
                    throw new FormatException("Cannot read filter: " + text);
                }
                list.Add(match.Groups[1].Value);
                index += match.Length;
            }
            return list;
        }

        private string Peek()
        {
            return position < tokens.Count ? tokens[position] : null;
        }

        private bool Accept(string word)
        {
            if (Peek() != null && string.Equals(Peek(), word, StringComparison.OrdinalIgnoreCase))
            {
                position++;
                return true;
            }
            return false;
        }

        private void Expect(string word)
        {
            if (!Accept(word))
            {
                throw new FormatException("Expected '" + word + "' in filter");
            }
        }

        private Func<Func<string, object>, bool> ParseOr()
        {
            var left = ParseAnd();
            while (Accept("Or"))
            {
                var l = left;
                var right = ParseAnd();
                left = r => l(r) || right(r);
            }
            return left;
        }

        private Func<Func<string, object>, bool> ParseAnd()
        {
            var left = ParseUnary();
            while (Accept("And"))
            {
                var l = left;
                var right = ParseUnary();
                left = r => l(r) && right(r);
            }
            return left;
        }

        private Func<Func<string, object>, bool> ParseUnary()
        {
            if (Accept("Not"))
            {
                var inner = ParseUnary();
                return r => !inner(r);
            }
            if (Accept("("))
            {
                var inner = ParseOr();
                Expect(")");
                return inner;
            }
            string word = Peek();
            foreach (var function in new[] { "Contains", "StartsWith", "EndsWith", "IsNull", "IsNullOrEmpty" })
            {
                if (string.Equals(word, function, StringComparison.OrdinalIgnoreCase))
                {
                    position++;
                    Expect("(");
                    var first = ParseOperand();
                    if (function.StartsWith("IsNull"))
                    {
                        Expect(")");
                        return r => string.IsNullOrEmpty(Convert.ToString(first(r)));
                    }
                    Expect(",");
                    var second = ParseOperand();
                    Expect(")");
                    return r => Text(first(r), function, Convert.ToString(second(r)));
                }
            }
            var left = ParseOperand();
            string op = Peek();
            position++;
            var right = ParseOperand();
            switch (op == null ? string.Empty : op.ToLowerInvariant())
            {
                case "=": return r => DataHelper.Compare(left(r), right(r)) == 0;
                case "<>":
                case "!=": return r => DataHelper.Compare(left(r), right(r)) != 0;
                case ">": return r => !DataHelper.IsNull(left(r)) && DataHelper.Compare(left(r), right(r)) > 0;
                case ">=": return r => !DataHelper.IsNull(left(r)) && DataHelper.Compare(left(r), right(r)) >= 0;
                case "<": return r => !DataHelper.IsNull(left(r)) && DataHelper.Compare(left(r), right(r)) < 0;
                case "<=": return r => !DataHelper.IsNull(left(r)) && DataHelper.Compare(left(r), right(r)) <= 0;
                case "like": return r => Like(Convert.ToString(left(r)), Convert.ToString(right(r)));
                default: throw new FormatException("Unknown operator '" + op + "' in filter");
            }
        }

        private Func<Func<string, object>, object> ParseOperand()
        {
            string token = Peek();
            if (token == null)
            {
                throw new FormatException("Filter ends too early");
            }
            position++;
            if (token.StartsWith("["))
            {
                string field = token.Substring(1, token.Length - 2);
                return r => r(field);
            }
            if (token.StartsWith("'"))
            {
                string text = token.Substring(1, token.Length - 2).Replace("''", "'");
                return r => text;
            }
            if (token.StartsWith("#"))
            {
                DateTime date = DateTime.Parse(token.Trim('#'), CultureInfo.InvariantCulture);
                return r => date;
            }
            decimal number;
            if (decimal.TryParse(token, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
            {
                return r => number;
            }
            throw new FormatException("Cannot read '" + token + "' in filter");
        }

        private static bool Text(object value, string function, string part)
        {
            string text = DataHelper.IsNull(value) ? string.Empty : Convert.ToString(value);
            switch (function)
            {
                case "StartsWith": return text.StartsWith(part, StringComparison.CurrentCultureIgnoreCase);
                case "EndsWith": return text.EndsWith(part, StringComparison.CurrentCultureIgnoreCase);
                default: return text.IndexOf(part, StringComparison.CurrentCultureIgnoreCase) >= 0;
            }
        }

        private static bool Like(string text, string pattern)
        {
            var regex = new StringBuilder("^");
            foreach (char c in pattern ?? string.Empty)
            {
                regex.Append(c == '%' ? ".*" : c == '_' ? "." : Regex.Escape(c.ToString()));
            }
            regex.Append("$");
            return Regex.IsMatch(text ?? string.Empty, regex.ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }
    }
}

namespace DevExpress.Web.Internal
{
    public static class ControlHelper
    {
        /// <summary>The control with this ID in the caller's naming container, else anywhere in its tree.</summary>
        public static System.Web.UI.Control FindBeside(System.Web.UI.Control self, string id)
        {
            var found = self.NamingContainer == null ? null : self.NamingContainer.FindControl(id);
            if (found != null)
            {
                return found;
            }
            var root = self;
            while (root.Parent != null)
            {
                root = root.Parent;
            }
            return Find(root, id);
        }

        private static System.Web.UI.Control Find(System.Web.UI.Control control, string id)
        {
            if (control.ID == id)
            {
                return control;
            }
            foreach (System.Web.UI.Control child in control.Controls)
            {
                var found = Find(child, id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
