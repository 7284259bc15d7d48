// Stand-in for the SAP Business One DI API (SAPbobsCOM): the common part of the business objects
// (GetByKey, Add, Update, Remove, GetAsXML, Browser, UserFields, lines), written from their
// callers. Each object is a row of its table in the company's SQLite database; its lines are rows
// of a second table keyed by the object's key. The XML is the DI API's BOM/BO layout, with the
// stored column names as element names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;

namespace SAPbobsCOM
{
    /// <summary>One stored row: field names (case-insensitive, in order) and values.</summary>
    internal sealed class Row
    {
        private readonly List<string> names = new List<string>();
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public IList<string> Names
        {
            get { return names; }
        }

        public bool Has(string name)
        {
            return values.ContainsKey(name);
        }

        public object this[string name]
        {
            get { return values.TryGetValue(name, out object value) ? value : null; }
            set
            {
                if (!values.ContainsKey(name))
                {
                    names.Add(name);
                }
                values[name] = value;
            }
        }
    }

    /// <summary>Typed reads and writes of a row's fields, shared by objects and lines.</summary>
    public abstract class RowAccess
    {
        internal abstract Row Current { get; }

        internal string S(string name)
        {
            return Convert.ToString(Current[name], CultureInfo.InvariantCulture) ?? string.Empty;
        }

        internal int I(string name)
        {
            object value = Current[name];
            return value == null || value is string s && s.Length == 0 ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        internal double D(string name)
        {
            object value = Current[name];
            return value == null || value is string s && s.Length == 0 ? 0 : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        internal DateTime T(string name)
        {
            object value = Current[name];
            return value == null || value is string s && s.Length == 0 ? new DateTime(1899, 12, 30) : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
        }

        internal BoYesNoEnum YN(string name)
        {
            return S(name) == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
        }

        internal void Set(string name, object value)
        {
            if (value is BoYesNoEnum yn)
            {
                value = yn == BoYesNoEnum.tYES ? "Y" : "N";
            }
            else if (value is Enum)
            {
                value = Convert.ToInt32(value);
            }
            else if (value is DateTime date)
            {
                value = date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            Current[name] = value;
        }
    }

    /// <summary>The lines of an object (document lines, valid values, child tables ...).</summary>
    public class Lines : RowAccess
    {
        internal readonly List<Row> Rows = new List<Row>();
        private int current;
        internal readonly string Node;
        internal readonly string Table;
        internal readonly string LineColumn;
        internal readonly string CodeColumn;
        internal Company Company;

        /// <summary>A code column, when given, numbers the lines across the table (an internal code).</summary>
        internal Lines(string node, string table, string lineColumn, string codeColumn = null)
        {
            Node = node;
            Table = table;
            LineColumn = lineColumn;
            CodeColumn = codeColumn;
            Clear();
        }

        internal override Row Current
        {
            get { return Rows[current]; }
        }

        public int Count
        {
            get { return Rows.Count; }
        }

        public void SetCurrentLine(int LineNum)
        {
            if (LineNum < 0 || LineNum >= Rows.Count)
            {
                throw new COMException("Line " + LineNum + " does not exist.", -1);
            }
            current = LineNum;
        }

        /// <summary>Adds a line after the last one and makes it current.</summary>
        public void Add()
        {
            Rows.Add(new Row());
            current = Rows.Count - 1;
        }

        public void Delete()
        {
            Rows.RemoveAt(current);
            if (Rows.Count == 0)
            {
                Rows.Add(new Row());
            }
            current = Math.Min(current, Rows.Count - 1);
        }

        /// <summary>The user fields of the current line.</summary>
        public UserFields UserFields
        {
            get { return new UserFields(Company, Table, () => Current); }
        }

        /// <summary>A new object has one empty line, as in the DI API.</summary>
        internal void Clear()
        {
            Rows.Clear();
            Rows.Add(new Row());
            current = 0;
        }

        /// <summary>The lines that hold any field.</summary>
        internal IEnumerable<Row> Filled
        {
            get { return Rows.Where(r => r.Names.Count > 0); }
        }
    }

    /// <summary>The U_ fields of an object or a line.</summary>
    public class UserFields
    {
        internal UserFields(Company company, string table, Func<Row> row)
        {
            Fields = new Fields(new Source(company, table, row));
        }

        public Fields Fields { get; private set; }

        private sealed class Source : IFieldSource
        {
            private readonly Company company;
            private readonly string table;
            private readonly Func<Row> row;
            private readonly List<string> names = new List<string>();

            public Source(Company company, string table, Func<Row> row)
            {
                this.company = company;
                this.table = table;
                this.row = row;
                if (company != null && company.TableExists(table))
                {
                    names.AddRange(company.Columns(table).Where(c => c.StartsWith("U_", StringComparison.OrdinalIgnoreCase)));
                }
                foreach (string name in row().Names.Where(n => n.StartsWith("U_", StringComparison.OrdinalIgnoreCase)))
                {
                    if (!names.Contains(name, StringComparer.OrdinalIgnoreCase))
                    {
                        names.Add(name);
                    }
                }
            }

            public IList<string> Names
            {
                get { return names; }
            }

            public Company Company
            {
                get { return company; }
            }

            public string Table
            {
                get { return table; }
            }

            public object Get(int index)
            {
                return Recordset.DiValue(row()[names[index]], null);
            }

            public void Set(int index, object value)
            {
                row()[names[index]] = value;
            }
        }
    }

    /// <summary>Reads an object's fields from DI API XML (DataBrowser of the DI API).</summary>
    public class DataBrowser
    {
        private readonly BusinessObject owner;

        internal DataBrowser(BusinessObject owner)
        {
            this.owner = owner;
        }

        /// <summary>Reads BO number Index of the XML text (XMLAsString) or file into the object.</summary>
        public void ReadXml(string FileName, int Index)
        {
            owner.Read(BusinessObject.BoElement(owner.Company.LoadXml(FileName), Index));
        }
    }

    /// <summary>A business object kept as a row of its table, with its lines.</summary>
    public abstract class BusinessObject : RowAccess
    {
        internal readonly Company Company;
        internal readonly BoObjectTypes ObjectType;
        internal readonly string Node;
        internal readonly string Table;
        internal readonly string KeyColumn;
        internal readonly bool NumberedKey;
        internal readonly List<Lines> LineSets = new List<Lines>();
        private Row row = new Row();
        private object loadedKey;

        internal BusinessObject(Company company, BoObjectTypes type, string node, string table, string keyColumn, bool numberedKey)
        {
            Company = company;
            ObjectType = type;
            Node = node;
            Table = table;
            KeyColumn = keyColumn;
            NumberedKey = numberedKey;
        }

        internal override Row Current
        {
            get { return row; }
        }

        internal T AddLines<T>(T lines) where T : Lines
        {
            lines.Company = Company;
            LineSets.Add(lines);
            return lines;
        }

        public DataBrowser Browser
        {
            get { return new DataBrowser(this); }
        }

        public UserFields UserFields
        {
            get { return new UserFields(Company, Table, () => row); }
        }

        /// <summary>Loads the object stored under the key; false (with the last error set) when there is none.</summary>
        public bool GetByKey(object key)
        {
            return Load(Company.Quote(KeyColumn) + " = @p0", KeyValue(key));
        }

        /// <summary>Numbered keys are stored and compared as integers, others as text.</summary>
        internal object KeyValue(object key)
        {
            return NumberedKey ? (object)Convert.ToInt64(key, CultureInfo.InvariantCulture) : Convert.ToString(key, CultureInfo.InvariantCulture);
        }

        internal bool Load(string where, params object[] values)
        {
            Company.ClearError();
            var found = new Row();
            bool exists = Company.TableExists(Table);
            if (exists)
            {
                exists = ReadRows("SELECT * FROM " + Company.Quote(Table) + " WHERE " + where, values, r => found = r) > 0;
            }
            if (!exists)
            {
                Company.Fail(-2028, "No matching records found (" + Table + ").");
                return false;
            }
            row = found;
            loadedKey = row[KeyColumn];
            foreach (Lines lines in LineSets)
            {
                lines.Rows.Clear();
                if (Company.TableExists(lines.Table))
                {
                    ReadRows("SELECT * FROM " + Company.Quote(lines.Table) + " WHERE " + Company.Quote(KeyColumn) + " = @p0 ORDER BY " + Company.Quote(lines.LineColumn), new[] { loadedKey }, lines.Rows.Add);
                }
                if (lines.Rows.Count == 0)
                {
                    lines.Clear();
                }
                else
                {
                    lines.SetCurrentLine(0);
                }
            }
            return true;
        }

        private int ReadRows(string sql, object[] values, Action<Row> add)
        {
            int count = 0;
            using (var cmd = Company.Command(sql, values))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    var r = new Row();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        r[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    }
                    add(r);
                    count++;
                }
            }
            return count;
        }

        /// <summary>Stores a new object; 0 or an error code.</summary>
        public virtual int Add()
        {
            Company.ClearError();
            try
            {
                // An object added or loaded before adds a new record under the next number.
                if (NumberedKey && (row[KeyColumn] == null || Convert.ToString(row[KeyColumn]) == string.Empty || Equals(row[KeyColumn], loadedKey)))
                {
                    row[KeyColumn] = NextNumber(Table, KeyColumn);
                    OnNumbered();
                }
                row[KeyColumn] = KeyValue(row[KeyColumn]);
                string error = Validate();
                if (error != null)
                {
                    return Company.Fail(-5002, error);
                }
                if (Company.TableExists(Table) && Company.Scalar("SELECT 1 FROM " + Company.Quote(Table) + " WHERE " + Company.Quote(KeyColumn) + " = @p0", row[KeyColumn]) != null)
                {
                    return Company.Fail(-2035, "This entry already exists in the following tables (" + Table + ").");
                }
                Write(false);
                Company.SetNewObject(Convert.ToString(row[KeyColumn], CultureInfo.InvariantCulture), ObjectType);
                loadedKey = row[KeyColumn];
                return 0;
            }
            catch (Exception ex)
            {
                return Company.Fail(-1, ex.Message);
            }
        }

        /// <summary>Stores the loaded object's changes; 0 or an error code.</summary>
        public int Update()
        {
            Company.ClearError();
            if (loadedKey == null)
            {
                return Company.Fail(-5006, "No record is loaded to update.");
            }
            try
            {
                Write(true);
                return 0;
            }
            catch (Exception ex)
            {
                return Company.Fail(-1, ex.Message);
            }
        }

        /// <summary>Deletes the loaded object and its lines; 0 or an error code.</summary>
        public virtual int Remove()
        {
            Company.ClearError();
            if (loadedKey == null)
            {
                return Company.Fail(-5006, "No record is loaded to remove.");
            }
            Company.Execute("DELETE FROM " + Company.Quote(Table) + " WHERE " + Company.Quote(KeyColumn) + " = @p0", loadedKey);
            foreach (Lines lines in LineSets.Where(l => Company.TableExists(l.Table)))
            {
                Company.Execute("DELETE FROM " + Company.Quote(lines.Table) + " WHERE " + Company.Quote(KeyColumn) + " = @p0", loadedKey);
            }
            loadedKey = null;
            return 0;
        }

        /// <summary>A reason the object cannot be stored, or null.</summary>
        internal virtual string Validate()
        {
            return row[KeyColumn] == null || Convert.ToString(row[KeyColumn]) == string.Empty ? KeyColumn + " is missing." : null;
        }

        /// <summary>Called when Add numbers a new object.</summary>
        internal virtual void OnNumbered()
        {
        }

        internal int NextNumber(string table, string column)
        {
            if (!Company.TableExists(table))
            {
                return 1;
            }
            return Convert.ToInt32(Company.Scalar("SELECT IFNULL(MAX(CAST(" + Company.Quote(column) + " AS INTEGER)), 0) + 1 FROM " + Company.Quote(table)));
        }

        private void Write(bool update)
        {
            Company.EnsureColumns(Table, row, KeyColumn, NumberedKey);
            foreach (Lines lines in LineSets.Where(l => l.CodeColumn != null))
            {
                // New lines take the next codes of the table, before the object's old lines go.
                Company.EnsureColumns(lines.Table, new[] { new KeyValuePair<string, string>(lines.CodeColumn, "INTEGER") });
                int code = NextNumber(lines.Table, lines.CodeColumn);
                foreach (Row line in lines.Filled.Where(r => Convert.ToString(r[lines.CodeColumn]) == string.Empty))
                {
                    line[lines.CodeColumn] = code++;
                }
            }
            if (update)
            {
                Company.Execute("DELETE FROM " + Company.Quote(Table) + " WHERE " + Company.Quote(KeyColumn) + " = @p0", loadedKey);
            }
            Insert(Table, row);
            foreach (Lines lines in LineSets)
            {
                if (update && Company.TableExists(lines.Table))
                {
                    Company.Execute("DELETE FROM " + Company.Quote(lines.Table) + " WHERE " + Company.Quote(KeyColumn) + " = @p0", loadedKey);
                }
                int number = 0;
                foreach (Row line in lines.Filled)
                {
                    line[KeyColumn] = row[KeyColumn];
                    if (line[lines.LineColumn] == null)
                    {
                        line[lines.LineColumn] = number;
                    }
                    line[lines.LineColumn] = Convert.ToInt64(line[lines.LineColumn], CultureInfo.InvariantCulture);
                    number = Convert.ToInt32(line[lines.LineColumn]) + 1;
                    Company.EnsureColumns(lines.Table, line, KeyColumn, NumberedKey);
                    Insert(lines.Table, line);
                }
            }
        }

        private void Insert(string table, Row values)
        {
            string columns = string.Join(", ", values.Names.Select(Company.Quote));
            string marks = string.Join(", ", values.Names.Select((n, i) => "@p" + i));
            Company.Execute("INSERT INTO " + Company.Quote(table) + " (" + columns + ") VALUES (" + marks + ")", values.Names.Select(n => values[n]).ToArray());
        }

        /// <summary>The object as DI API XML: BOM/BO with AdmInfo, the object's row and its lines.</summary>
        public string GetAsXML()
        {
            var doc = new XmlDocument();
            XmlElement bo = (XmlElement)doc.AppendChild(doc.CreateElement("BOM")).AppendChild(doc.CreateElement("BO"));
            XmlElement adm = (XmlElement)bo.AppendChild(doc.CreateElement("AdmInfo"));
            adm.AppendChild(doc.CreateElement("Object")).InnerText = ((int)ObjectType).ToString(CultureInfo.InvariantCulture);
            WriteRows(bo, Node, new[] { row });
            foreach (Lines lines in LineSets)
            {
                WriteRows(bo, lines.Node, lines.Filled);
            }
            return "<?xml version=\"1.0\" encoding=\"UTF-16\"?>" + doc.DocumentElement.OuterXml;
        }

        private static void WriteRows(XmlElement parent, string node, IEnumerable<Row> rows)
        {
            XmlElement set = (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(node));
            foreach (Row r in rows)
            {
                XmlElement rowElement = (XmlElement)set.AppendChild(parent.OwnerDocument.CreateElement("row"));
                foreach (string name in r.Names.Where(n => r[n] != null))
                {
                    rowElement.AppendChild(parent.OwnerDocument.CreateElement(name)).InnerText = Convert.ToString(r[name], CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>Sets the fields given in a BO element; lines given replace the lines held.</summary>
        internal void Read(XmlElement bo)
        {
            foreach (XmlElement field in bo.SelectNodes(Node + "/row/*"))
            {
                row[field.LocalName] = field.InnerText;
            }
            foreach (Lines lines in LineSets)
            {
                XmlNodeList rows = bo.SelectNodes(lines.Node + "/row");
                if (rows.Count == 0)
                {
                    continue;
                }
                lines.Rows.Clear();
                foreach (XmlElement lineElement in rows)
                {
                    var line = new Row();
                    foreach (XmlElement field in lineElement.ChildNodes.OfType<XmlElement>())
                    {
                        line[field.LocalName] = field.InnerText;
                    }
                    lines.Rows.Add(line);
                }
                lines.SetCurrentLine(0);
            }
        }

        internal static XmlElement BoElement(XmlDocument doc, int index)
        {
            XmlNodeList bos = doc.SelectNodes("/BOM/BO");
            if (index < 0 || index >= bos.Count)
            {
                throw new COMException("The XML holds no business object number " + index + ".", -1);
            }
            return (XmlElement)bos[index];
        }

        internal static BoObjectTypes TypeOf(XmlElement bo)
        {
            string type = bo.SelectSingleNode("AdmInfo/Object")?.InnerText?.Trim() ?? string.Empty;
            return int.TryParse(type, out int number) ? (BoObjectTypes)number : (BoObjectTypes)Enum.Parse(typeof(BoObjectTypes), type, true);
        }

        /// <summary>An XML schema of the object: the columns of its table and lines tables.</summary>
        internal string Schema()
        {
            var sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-16\"?><xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\"><xs:element name=\"BOM\"><xs:complexType><xs:sequence><xs:element name=\"BO\"><xs:complexType><xs:sequence>");
            sb.Append("<xs:element name=\"AdmInfo\"><xs:complexType><xs:sequence><xs:element name=\"Object\" type=\"xs:string\"/></xs:sequence></xs:complexType></xs:element>");
            AppendSchema(sb, Node, Table);
            foreach (Lines lines in LineSets)
            {
                AppendSchema(sb, lines.Node, lines.Table);
            }
            return sb.Append("</xs:sequence></xs:complexType></xs:element></xs:sequence></xs:complexType></xs:element></xs:schema>").ToString();
        }

        private void AppendSchema(StringBuilder sb, string node, string table)
        {
            sb.Append("<xs:element name=\"" + node + "\"><xs:complexType><xs:sequence><xs:element name=\"row\" minOccurs=\"0\" maxOccurs=\"unbounded\"><xs:complexType><xs:all>");
            if (Company.TableExists(table))
            {
                foreach (string column in Company.Columns(table))
                {
                    sb.Append("<xs:element name=\"" + column + "\" type=\"xs:string\" minOccurs=\"0\"/>");
                }
            }
            sb.Append("</xs:all></xs:complexType></xs:element></xs:sequence></xs:complexType></xs:element>");
        }
    }
}
