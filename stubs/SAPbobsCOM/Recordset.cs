// Stand-in for the SAP Business One DI API (SAPbobsCOM): Recordset, Fields and Field, written
// from their callers. DoQuery runs the given SQL against the company's SQLite database.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SAPbobsCOM
{
    /// <summary>The rows of the last query, read one at a time.</summary>
    public class Recordset
    {
        private readonly Company company;
        private readonly List<string> names = new List<string>();
        private readonly List<string> types = new List<string>();
        private readonly List<object[]> rows = new List<object[]>();
        private int position;

        internal Recordset(Company company)
        {
            this.company = company;
            Fields = new Fields(new RecordsetSource(this));
        }

        public Fields Fields { get; private set; }

        public int RecordCount
        {
            get { return rows.Count; }
        }

        public bool EoF
        {
            get { return position >= rows.Count; }
        }

        public bool BoF
        {
            get { return position < 0 || rows.Count == 0; }
        }

        /// <summary>Runs the SQL as given; a failure throws as the DI API does.</summary>
        public void DoQuery(string QueryStr)
        {
            names.Clear();
            types.Clear();
            rows.Clear();
            position = 0;
            if (company == null)
            {
                throw new COMException("The recordset belongs to no company.", -1);
            }
            try
            {
                using (SqliteCommand cmd = company.Command(SqlServerForms(QueryStr)))
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        names.Add(reader.GetName(i));
                        types.Add(reader.GetDataTypeName(i) ?? string.Empty);
                    }
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        for (int i = 0; i < row.Length; i++)
                        {
                            row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                        }
                        rows.Add(row);
                    }
                }
            }
            catch (SqliteException ex)
            {
                company.Fail(-1, ex.Message);
                throw new COMException(ex.Message, -1);
            }
        }

        private static readonly Regex DateAndTime = new Regex(@"CONVERT\(\s*varchar\s*,\s*([^,()]+?)\s*,\s*101\s*\)\s*\+\s*' '\s*\+\s*CONVERT\(\s*varchar\s*,\s*\1\s*,\s*108\s*\)", RegexOptions.IgnoreCase);

        private static readonly Regex Top = new Regex(@"^(\s*SELECT\s+(?:DISTINCT\s+)?)TOP\s*\(?\s*(\d+)\s*\)?\s+(.*?)[\s;]*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// The company database reads the SQL Server forms its callers write: a leading SELECT TOP n
        /// becomes LIMIT n; ISNULL and GETDATE are functions of the connection (SqlServerFunctions);
        /// a Unicode literal N'...' is a plain literal; a date and time written as
        /// CONVERT(varchar, x, 101) + ' ' + CONVERT(varchar, x, 108) is strftime's.
        /// </summary>
        internal static string SqlServerForms(string sql)
        {
            sql = DateAndTime.Replace(UnicodeLiterals(sql ?? string.Empty), "strftime('%m/%d/%Y %H:%M:%S', $1)");
            Match top = Top.Match(sql);
            return top.Success ? top.Groups[1].Value + top.Groups[3].Value + " LIMIT " + top.Groups[2].Value : sql;
        }

        /// <summary>Drops the N of each N'...' outside literals and quoted names.</summary>
        private static string UnicodeLiterals(string sql)
        {
            var result = new System.Text.StringBuilder(sql.Length);
            char quote = '\0';
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (quote != '\0')
                {
                    quote = c == quote ? '\0' : quote;
                }
                else if (c == '\'' || c == '"')
                {
                    quote = c;
                }
                else if ((c == 'N' || c == 'n') && i + 1 < sql.Length && sql[i + 1] == '\'' && (i == 0 || !(char.IsLetterOrDigit(sql[i - 1]) || sql[i - 1] == '_')))
                {
                    continue;
                }
                result.Append(c);
            }
            return result.ToString();
        }

        /// <summary>Makes the recordset one row of the values given.</summary>
        internal void Fill(string[] columns, object[] values)
        {
            names.Clear();
            types.Clear();
            rows.Clear();
            names.AddRange(columns);
            types.AddRange(columns.Select(c => string.Empty));
            rows.Add(values);
            position = 0;
        }

        public void MoveFirst()
        {
            position = 0;
        }

        public void MoveNext()
        {
            if (position < rows.Count)
            {
                position++;
            }
        }

        /// <summary>The field value as the DI API types it: ints, doubles, strings, dates; null reads as the type's empty value.</summary>
        internal static object DiValue(object value, string declaredType)
        {
            if (value is long l && l >= int.MinValue && l <= int.MaxValue)
            {
                return (int)l;
            }
            if (value is byte[] bytes)
            {
                return Convert.ToBase64String(bytes);
            }
            if (value != null && value != DBNull.Value)
            {
                return value;
            }
            string type = (declaredType ?? string.Empty).ToUpperInvariant();
            if (type.Contains("INT"))
            {
                return 0;
            }
            if (type.Contains("REAL") || type.Contains("FLOA") || type.Contains("DOUB") || type.Contains("NUM") || type.Contains("DEC"))
            {
                return 0.0;
            }
            if (type.Contains("DATE") || type.Contains("TIME"))
            {
                return new DateTime(1899, 12, 30);
            }
            return string.Empty;
        }

        private sealed class RecordsetSource : IFieldSource
        {
            private readonly Recordset rs;

            public RecordsetSource(Recordset rs)
            {
                this.rs = rs;
            }

            public IList<string> Names
            {
                get { return rs.names; }
            }

            public Company Company
            {
                get { return rs.company; }
            }

            public string Table
            {
                get { return null; }
            }

            public object Get(int index)
            {
                object value = rs.position < rs.rows.Count ? rs.rows[rs.position][index] : null;
                return DiValue(value, rs.types[index]);
            }

            public void Set(int index, object value)
            {
                throw new COMException("Recordset fields are read-only.", -1);
            }
        }
    }

    /// <summary>A recordset made with new: it belongs to no company, so it runs no query.</summary>
    public class RecordsetClass : Recordset
    {
        public RecordsetClass() : base(null) { }
    }

    /// <summary>What a Fields collection reads and writes: a recordset row or an object's row.</summary>
    internal interface IFieldSource
    {
        IList<string> Names { get; }
        Company Company { get; }
        /// <summary>The table whose user fields these are (for CUFD), or null.</summary>
        string Table { get; }
        object Get(int index);
        void Set(int index, object value);
    }

    /// <summary>The fields of a recordset row, a user table row or an object's user fields.</summary>
    public class Fields : System.Collections.IEnumerable
    {
        private readonly IFieldSource source;

        internal Fields(IFieldSource source)
        {
            this.source = source;
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return new Field(source, i);
            }
        }

        public int Count
        {
            get { return source.Names.Count; }
        }

        /// <summary>By position or by name (case-insensitive).</summary>
        public Field Item(object Index)
        {
            int index;
            if (Index is string name)
            {
                index = -1;
                for (int i = 0; i < source.Names.Count; i++)
                {
                    if (string.Equals(source.Names[i], name, StringComparison.OrdinalIgnoreCase))
                    {
                        index = i;
                        break;
                    }
                }
            }
            else
            {
                index = Convert.ToInt32(Index);
            }
            if (index < 0 || index >= source.Names.Count)
            {
                throw new COMException("Field not found: " + Index, -1);
            }
            return new Field(source, index);
        }
    }

    public class Field
    {
        private readonly IFieldSource source;
        private readonly int index;

        internal Field(IFieldSource source, int index)
        {
            this.source = source;
            this.index = index;
        }

        public string Name
        {
            get { return source.Names[index]; }
        }

        /// <summary>A user field's description from CUFD; else the name.</summary>
        public string Description
        {
            get { return Convert.ToString(UserFieldsMD.Lookup(source, Name, "Descr") ?? Name); }
        }

        /// <summary>A user field's id from CUFD; else the field's position.</summary>
        public int FieldID
        {
            get { return Convert.ToInt32(UserFieldsMD.Lookup(source, Name, "FieldID") ?? index); }
        }

        /// <summary>A user field's type from CUFD; else the type of its value.</summary>
        public BoFieldTypes Type
        {
            get
            {
                string type = Convert.ToString(UserFieldsMD.Lookup(source, Name, "TypeID") ?? string.Empty);
                if (type.Length == 1 && "AMNDB".Contains(type))
                {
                    return (BoFieldTypes)"AMNDB".IndexOf(type);
                }
                object value = source.Get(index);
                return value is int ? BoFieldTypes.db_Numeric : value is double ? BoFieldTypes.db_Float : value is DateTime ? BoFieldTypes.db_Date : BoFieldTypes.db_Alpha;
            }
        }

        public dynamic Value
        {
            get { return source.Get(index); }
            set { source.Set(index, value); }
        }
    }
}

namespace SAPbobsCOM
{
    /// <summary>ISNULL(value, replacement) as SQL Server reads it.</summary>
    [SqliteFunction(Name = "ISNULL", Arguments = 2, FuncType = FunctionType.Scalar)]
    internal class IsNullFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            return args[0] == null || args[0] is DBNull ? args[1] : args[0];
        }
    }

    /// <summary>GETDATE(): the local date and time, in the form SQLite stores dates.</summary>
    [SqliteFunction(Name = "GETDATE", Arguments = 0, FuncType = FunctionType.Scalar)]
    internal class GetDateFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
