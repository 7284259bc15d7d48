// Stand-in for the SAP Business One DI API (SAPbobsCOM): the metadata objects (user tables, user
// fields with valid values, user-defined objects), written from their callers. They keep their
// definitions in the tables a company database uses (OUTB, CUFD and UFD1, OUDO and UDO1-UDO4) and
// create, alter or drop the user tables and U_ columns they describe.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SAPbobsCOM
{
    /// <summary>User tables (OUTB); Add creates the table @NAME, Remove drops it.</summary>
    public class UserTablesMD : BusinessObject
    {
        internal UserTablesMD(Company company) : base(company, BoObjectTypes.oUserTables, "UserTablesMD", "OUTB", "TableName", false) { }

        public string TableName { get { return S("TableName"); } set { Set("TableName", value); } }
        public string TableDescription { get { return S("Descr"); } set { Set("Descr", value); } }
        public BoUTBTableType TableType { get { return (BoUTBTableType)I("ObjectType"); } set { Set("ObjectType", value); } }

        public override int Add()
        {
            if (!Current.Has("ObjectType"))
            {
                TableType = BoUTBTableType.bott_NoObject;
            }
            int result = base.Add();
            if (result == 0)
            {
                Company.EnsureColumns("@" + TableName, Columns(TableType));
            }
            return result;
        }

        public override int Remove()
        {
            string name = TableName;
            int result = base.Remove();
            if (result == 0)
            {
                Company.Execute("DROP TABLE IF EXISTS " + Company.Quote("@" + name));
                if (Company.TableExists("CUFD"))
                {
                    Company.Execute("DELETE FROM \"CUFD\" WHERE \"TableID\" = @p0", "@" + name);
                }
            }
            return result;
        }

        private static IEnumerable<KeyValuePair<string, string>> Columns(BoUTBTableType type)
        {
            switch (type)
            {
                case BoUTBTableType.bott_Document:
                    return Pairs("DocEntry INTEGER", "DocNum INTEGER", "Object TEXT", "Status TEXT", "CreateDate DATETIME");
                case BoUTBTableType.bott_DocumentLines:
                    return Pairs("DocEntry INTEGER", "LineId INTEGER", "Object TEXT");
                case BoUTBTableType.bott_MasterDataLines:
                    return Pairs("Code TEXT", "LineId INTEGER", "Object TEXT");
                case BoUTBTableType.bott_MasterData:
                    return Pairs("Code TEXT", "Name TEXT", "DocEntry INTEGER", "Object TEXT");
                default:
                    return Pairs("Code TEXT", "Name TEXT");
            }
        }

        private static IEnumerable<KeyValuePair<string, string>> Pairs(params string[] columns)
        {
            return columns.Select(c => new KeyValuePair<string, string>(c.Split(' ')[0], c.Split(' ')[1]));
        }
    }

    /// <summary>User fields (CUFD, valid values in UFD1); Add adds the U_ column, Remove drops it.</summary>
    public class UserFieldsMD : RowAccess
    {
        private readonly Company company;
        private Row row = new Row();
        private bool loaded;

        internal UserFieldsMD(Company company)
        {
            this.company = company;
            ValidValues = new ValidValuesMD();
            Type = BoFieldTypes.db_Alpha;
            EditSize = 10;
        }

        internal override Row Current
        {
            get { return row; }
        }

        /// <summary>A user table may be named with or without its @.</summary>
        public string TableName { get { return S("TableID"); } set { Set("TableID", !value.StartsWith("@") && !company.TableExists(value) && company.TableExists("@" + value) ? "@" + value : value); } }
        public string Name { get { return S("AliasID"); } set { Set("AliasID", value); } }
        public string Description { get { return S("Descr"); } set { Set("Descr", value); } }
        public int FieldID { get { return I("FieldID"); } }
        public int EditSize { get { return I("EditSize"); } set { Set("EditSize", value); Set("SizeID", value); } }
        public int Size { get { return I("SizeID"); } set { Set("SizeID", value); } }
        public string LinkedTable { get { return S("RTable"); } set { Set("RTable", value); } }
        public string DefaultValue { get { return S("Dflt"); } set { Set("Dflt", value); } }
        public BoYesNoEnum Mandatory { get { return YN("NotNull"); } set { Set("NotNull", value); } }
        public ValidValuesMD ValidValues { get; private set; }

        public BoFieldTypes Type
        {
            get { return (BoFieldTypes)"AMNDB".IndexOf(S("TypeID")); }
            set { Set("TypeID", "AMNDB"[(int)value].ToString()); }
        }

        public BoFldSubTypes SubType
        {
            get { return S("EditType").Length == 0 ? BoFldSubTypes.st_None : (BoFldSubTypes)S("EditType")[0]; }
            set { Set("EditType", value == BoFldSubTypes.st_None ? string.Empty : ((char)value).ToString()); }
        }

        public bool GetByKey(string TableName, int FieldID)
        {
            company.ClearError();
            var rs = new Recordset(company);
            if (company.TableExists("CUFD"))
            {
                rs.DoQuery(Select("CUFD", TableName, FieldID));
            }
            if (rs.RecordCount == 0)
            {
                company.Fail(-2028, "No matching records found (CUFD).");
                return false;
            }
            row = new Row();
            for (int i = 0; i < rs.Fields.Count; i++)
            {
                row[rs.Fields.Item(i).Name] = rs.Fields.Item(i).Value;
            }
            ValidValues.Clear();
            rs.DoQuery(Select("UFD1", TableName, FieldID) + " ORDER BY \"IndexID\"");
            for (int i = 0; !rs.EoF; rs.MoveNext(), i++)
            {
                if (i > 0)
                {
                    ValidValues.Add();
                }
                ValidValues.Value = Convert.ToString(rs.Fields.Item("FldValue").Value);
                ValidValues.Description = Convert.ToString(rs.Fields.Item("Descr").Value);
            }
            loaded = true;
            return true;
        }

        private string Select(string table, string tableName, int fieldId)
        {
            return "SELECT * FROM \"" + table + "\" WHERE \"TableID\" = '" + tableName.Replace("'", "''") + "' AND \"FieldID\" = " + fieldId.ToString(CultureInfo.InvariantCulture);
        }

        public int Add()
        {
            company.ClearError();
            string table = TableName;
            if (table.Length == 0 || Name.Length == 0)
            {
                return company.Fail(-5002, "TableName and Name are required.");
            }
            if (table.StartsWith("@") && !company.TableExists(table))
            {
                return company.Fail(-1029, "User table not found: " + table);
            }
            if (company.TableExists(table) && company.Columns(table).Any(c => c.Equals("U_" + Name, StringComparison.OrdinalIgnoreCase)))
            {
                return company.Fail(-2035, "The field U_" + Name + " already exists in " + table + ".");
            }
            company.EnsureColumns("CUFD", Pairs("TableID TEXT", "FieldID INTEGER", "AliasID TEXT", "Descr TEXT", "TypeID TEXT", "EditType TEXT", "SizeID INTEGER", "EditSize INTEGER", "Dflt TEXT", "NotNull TEXT", "IndexID TEXT", "RTable TEXT", "RField TEXT"));
            Set("FieldID", Convert.ToInt32(company.Scalar("SELECT IFNULL(MAX(\"FieldID\") + 1, 0) FROM \"CUFD\" WHERE \"TableID\" = @p0", table)));
            company.EnsureColumns(table, new[] { new KeyValuePair<string, string>("U_" + Name, "TEXT INTEGER REAL DATETIME TEXT".Split(' ')["NBDM".IndexOf(S("TypeID")) + 1]) });
            Save();
            loaded = true;
            return 0;
        }

        public int Update()
        {
            company.ClearError();
            if (!loaded)
            {
                return company.Fail(-5006, "No user field is loaded to update.");
            }
            company.Execute("DELETE FROM \"CUFD\" WHERE \"TableID\" = @p0 AND \"FieldID\" = @p1", TableName, FieldID);
            Save();
            return 0;
        }

        public int Remove()
        {
            company.ClearError();
            if (!loaded)
            {
                return company.Fail(-5006, "No user field is loaded to remove.");
            }
            company.Execute("DELETE FROM \"CUFD\" WHERE \"TableID\" = @p0 AND \"FieldID\" = @p1", TableName, FieldID);
            company.Execute("DELETE FROM \"UFD1\" WHERE \"TableID\" = @p0 AND \"FieldID\" = @p1", TableName, FieldID);
            company.Execute("ALTER TABLE " + Company.Quote(TableName) + " DROP COLUMN " + Company.Quote("U_" + Name));
            loaded = false;
            return 0;
        }

        private void Save()
        {
            company.Execute("INSERT INTO \"CUFD\" (" + string.Join(", ", row.Names.Select(Company.Quote)) + ") VALUES (" + string.Join(", ", row.Names.Select((n, i) => "@p" + i)) + ")", row.Names.Select(n => row[n]).ToArray());
            company.EnsureColumns("UFD1", Pairs("TableID TEXT", "FieldID INTEGER", "IndexID INTEGER", "FldValue TEXT", "Descr TEXT"));
            company.Execute("DELETE FROM \"UFD1\" WHERE \"TableID\" = @p0 AND \"FieldID\" = @p1", TableName, FieldID);
            int index = 0;
            foreach (Row value in ValidValues.Filled)
            {
                company.Execute("INSERT INTO \"UFD1\" (\"TableID\", \"FieldID\", \"IndexID\", \"FldValue\", \"Descr\") VALUES (@p0, @p1, @p2, @p3, @p4)", TableName, FieldID, index++, value["FldValue"], value["Descr"]);
            }
        }

        /// <summary>A CUFD column of the user field a Fields collection names, or null.</summary>
        internal static object Lookup(IFieldSource source, string fieldName, string column)
        {
            if (source.Table == null || !fieldName.StartsWith("U_", StringComparison.OrdinalIgnoreCase) || !source.Company.TableExists("CUFD"))
            {
                return null;
            }
            return source.Company.Scalar("SELECT " + Company.Quote(column) + " FROM \"CUFD\" WHERE \"TableID\" = @p0 AND \"AliasID\" = @p1 COLLATE NOCASE", source.Table, fieldName.Substring(2));
        }

        internal static IEnumerable<KeyValuePair<string, string>> Pairs(params string[] columns)
        {
            return columns.Select(c => new KeyValuePair<string, string>(c.Split(' ')[0], c.Split(' ')[1]));
        }
    }

    public class ValidValuesMD : Lines
    {
        internal ValidValuesMD() : base("ValidValuesMD", "UFD1", "IndexID") { }

        public string Value { get { return S("FldValue"); } set { Set("FldValue", value); } }
        public string Description { get { return S("Descr"); } set { Set("Descr", value); } }
    }

    /// <summary>User-defined objects (OUDO) with child tables (UDO1), find columns (UDO2), form columns (UDO3) and enhanced form columns (UDO4).</summary>
    public class UserObjectsMD : BusinessObject
    {
        internal UserObjectsMD(Company company) : base(company, BoObjectTypes.oUserObjectsMD, "UserObjectsMD", "OUDO", "Code", false)
        {
            ChildTables = AddLines(new UserObjectMD_ChildTables());
            FindColumns = AddLines(new UserObjectMD_FindColumns());
            FormColumns = AddLines(new UserObjectMD_FormColumns());
            EnhancedFormColumns = AddLines(new UserObjectMD_EnhancedFormColumns());
        }

        public UserObjectMD_ChildTables ChildTables { get; private set; }
        public UserObjectMD_FindColumns FindColumns { get; private set; }
        public UserObjectMD_FormColumns FormColumns { get; private set; }
        public UserObjectMD_EnhancedFormColumns EnhancedFormColumns { get; private set; }

        public string Code { get { return S("Code"); } set { Set("Code", value); } }
        public string Name { get { return S("Name"); } set { Set("Name", value); } }
        public string TableName { get { return S("TableName"); } set { Set("TableName", value); } }
        public BoUDOObjType ObjectType { get { return (BoUDOObjType)I("TYPE"); } set { Set("TYPE", value); } }
        public BoYesNoEnum CanFind { get { return YN("CanFind"); } set { Set("CanFind", value); } }
        public BoYesNoEnum CanDelete { get { return YN("CanDelete"); } set { Set("CanDelete", value); } }
        public BoYesNoEnum CanCancel { get { return YN("CanCancel"); } set { Set("CanCancel", value); } }
        public BoYesNoEnum CanClose { get { return YN("CanClose"); } set { Set("CanClose", value); } }
        public BoYesNoEnum CanLog { get { return YN("CanLog"); } set { Set("CanLog", value); } }
        public BoYesNoEnum CanYearTransfer { get { return YN("CanYrTrnsf"); } set { Set("CanYrTrnsf", value); } }
        public BoYesNoEnum ManageSeries { get { return YN("MngSeries"); } set { Set("MngSeries", value); } }
        public BoYesNoEnum CanCreateDefaultForm { get { return YN("CanDefForm"); } set { Set("CanDefForm", value); } }
        public BoYesNoEnum EnableEnhancedForm { get { return YN("NewForm"); } set { Set("NewForm", value); } }

        /// <summary>The main table must be a user table; its OUTB row names the object.</summary>
        public override int Add()
        {
            if (!Company.TableExists("@" + TableName))
            {
                return Company.Fail(-1029, "User table not found: @" + TableName);
            }
            int result = base.Add();
            if (result == 0)
            {
                Company.EnsureColumns("OUTB", UserFieldsMD.Pairs("TableName TEXT", "UsedInObj TEXT"));
                Company.Execute("UPDATE \"OUTB\" SET \"UsedInObj\" = @p0 WHERE \"TableName\" = @p1", Code, TableName);
            }
            return result;
        }
    }

    public class UserObjectMD_ChildTables : Lines
    {
        internal UserObjectMD_ChildTables() : base("UserObjectMD_ChildTables", "UDO1", "SonNum") { }

        public string TableName { get { return S("TableName"); } set { Set("TableName", value); } }
        public string ObjectName { get { return S("SonName"); } set { Set("SonName", value); } }
    }

    public class UserObjectMD_FindColumns : Lines
    {
        internal UserObjectMD_FindColumns() : base("UserObjectMD_FindColumns", "UDO2", "ColumnNumber") { }

        public string ColumnAlias { get { return S("ColAlias"); } set { Set("ColAlias", value); } }
        public string ColumnDescription { get { return S("ColumnDesc"); } set { Set("ColumnDesc", value); } }
    }

    public class UserObjectMD_FormColumns : Lines
    {
        internal UserObjectMD_FormColumns() : base("UserObjectMD_FormColumns", "UDO3", "ColumnNumber") { }

        public string FormColumnAlias { get { return S("ColAlias"); } set { Set("ColAlias", value); } }
        public string FormColumnDescription { get { return S("ColumnDesc"); } set { Set("ColumnDesc", value); } }
        public BoYesNoEnum Editable { get { return YN("Editable"); } set { Set("Editable", value); } }
    }

    public class UserObjectMD_EnhancedFormColumns : Lines
    {
        internal UserObjectMD_EnhancedFormColumns() : base("UserObjectMD_EnhancedFormColumns", "UDO4", "LineNumber") { }

        public string ColumnAlias { get { return S("ColAlias"); } set { Set("ColAlias", value); } }
        public string ColumnDescription { get { return S("ColumnDesc"); } set { Set("ColumnDesc", value); } }
        public int ColumnNumber { get { return I("ColumnNum"); } set { Set("ColumnNum", value); } }
        public int ChildNumber { get { return I("SonNum"); } set { Set("SonNum", value); } }
        public BoYesNoEnum Editable { get { return YN("Editable"); } set { Set("Editable", value); } }
    }
}
