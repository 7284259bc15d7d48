// Stand-in for the SAP Business One DI API (SAPbobsCOM): the business objects the callers use
// (documents, items, business partners, employees, journal vouchers, attachments, user tables,
// saved queries and their categories, SBObob), written from their callers. Each keeps its data in
// the table a company database names it by; only the properties the callers use are typed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace SAPbobsCOM
{
    /// <summary>Marketing documents (orders, invoices, drafts ...), kept in O&lt;xxx&gt; with lines in &lt;xxx&gt;1.</summary>
    public class Documents : BusinessObject
    {
        private static readonly Dictionary<BoObjectTypes, string> Tables = new Dictionary<BoObjectTypes, string>
        {
            { BoObjectTypes.oInvoices, "OINV" }, { BoObjectTypes.oCreditNotes, "ORIN" }, { BoObjectTypes.oDeliveryNotes, "ODLN" },
            { BoObjectTypes.oReturns, "ORDN" }, { BoObjectTypes.oOrders, "ORDR" }, { BoObjectTypes.oPurchaseInvoices, "OPCH" },
            { BoObjectTypes.oPurchaseOrders, "OPOR" }, { BoObjectTypes.oQuotations, "OQUT" }, { BoObjectTypes.oDrafts, "ODRF" },
        };

        internal static string TableOf(BoObjectTypes type)
        {
            return Tables.TryGetValue(type, out string table) ? table : null;
        }

        internal Documents(Company company, BoObjectTypes type, string table)
            : base(company, type, "Documents", table, "DocEntry", true)
        {
            Lines = AddLines(new Document_Lines(table.Substring(1) + "1"));
            SpecialLines = AddLines(new Document_SpecialLines(table.Substring(1) + "10"));
        }

        public Document_Lines Lines { get; private set; }
        public Document_SpecialLines SpecialLines { get; private set; }

        public int DocEntry { get { return I("DocEntry"); } }
        public int DocNum { get { return I("DocNum"); } set { Set("DocNum", value); } }
        public string CardCode { get { return S("CardCode"); } set { Set("CardCode", value); } }

        internal override void OnNumbered()
        {
            if (!Current.Has("DocNum"))
            {
                Set("DocNum", Current["DocEntry"]);
            }
        }
    }

    public class Document_Lines : Lines
    {
        internal Document_Lines(string table) : base("Document_Lines", table, "LineNum") { }

        public int LineNum { get { return I("LineNum"); } }
        public string ItemCode { get { return S("ItemCode"); } set { Set("ItemCode", value); } }
        public double Quantity { get { return D("Quantity"); } set { Set("Quantity", value); } }
    }

    public class Document_SpecialLines : Lines
    {
        internal Document_SpecialLines(string table) : base("Document_SpecialLines", table, "LineNum") { }

        public int LineNum { get { return I("LineNum"); } }
    }

    /// <summary>Item master data (OITM).</summary>
    public class Items : BusinessObject, IItems
    {
        internal Items(Company company) : base(company, BoObjectTypes.oItems, "Items", "OITM", "ItemCode", false) { }

        public string ItemCode { get { return S("ItemCode"); } set { Set("ItemCode", value); } }
        public string ItemName { get { return S("ItemName"); } set { Set("ItemName", value); } }

        bool IItems.GetByKey(string ItemCode)
        {
            return GetByKey(ItemCode);
        }
    }

    /// <summary>Business partners (OCRD) with their contact persons (OCPR).</summary>
    public class BusinessPartners : BusinessObject
    {
        internal BusinessPartners(Company company) : base(company, BoObjectTypes.oBusinessPartners, "BusinessPartners", "OCRD", "CardCode", false)
        {
            ContactEmployees = AddLines(new ContactEmployees());
        }

        public ContactEmployees ContactEmployees { get; private set; }
        public string CardCode { get { return S("CardCode"); } set { Set("CardCode", value); } }
        public string CardName { get { return S("CardName"); } set { Set("CardName", value); } }
    }

    /// <summary>
    /// A business partner's contact persons (OCPR); LineNum is the position within the partner,
    /// CntctCode (InternalCode) the contact's number across all partners' contacts.
    /// </summary>
    public class ContactEmployees : Lines
    {
        internal ContactEmployees() : base("ContactEmployees", "OCPR", "LineNum", "CntctCode") { }

        public int InternalCode { get { return I("CntctCode"); } }
        public string Name { get { return S("Name"); } set { Set("Name", value); } }
        public string E_Mail { get { return S("E_MailL"); } set { Set("E_MailL", value); } }
    }

    /// <summary>Employees (OHEM).</summary>
    public class EmployeesInfo : BusinessObject
    {
        internal EmployeesInfo(Company company) : base(company, BoObjectTypes.oEmployeesInfo, "EmployeesInfo", "OHEM", "empID", true) { }

        public int EmployeeID { get { return I("empID"); } }
        public string FirstName { get { return S("firstName"); } set { Set("firstName", value); } }
        public string LastName { get { return S("lastName"); } set { Set("lastName", value); } }
        public string eMail { get { return S("email"); } set { Set("email", value); } }
    }

    /// <summary>Journal vouchers: a batch (OBTF) holding journal entry lines (BTF1).</summary>
    public class JournalVouchers : BusinessObject
    {
        internal JournalVouchers(Company company) : base(company, BoObjectTypes.oJournalVouchers, "JournalVouchers", "OBTF", "BatchNum", true)
        {
            JournalEntries = new JournalEntries(this);
        }

        public JournalEntries JournalEntries { get; private set; }
    }

    /// <summary>The journal entry of a voucher: its header fields live on the voucher's row.</summary>
    public class JournalEntries : RowAccess
    {
        private readonly JournalVouchers owner;

        internal JournalEntries(JournalVouchers owner)
        {
            this.owner = owner;
            Lines = owner.AddLines(new JournalEntries_Lines());
        }

        internal override Row Current
        {
            get { return owner.Current; }
        }

        public JournalEntries_Lines Lines { get; private set; }
        public BoYesNoEnum AutoVAT { get { return YN("AutoVAT"); } set { Set("AutoVAT", value); } }
        public BoYesNoEnum AutomaticWT { get { return YN("AutomaticWT"); } set { Set("AutomaticWT", value); } }
        public BoYesNoEnum BlockDunningLetter { get { return YN("BlockDunningLetter"); } set { Set("BlockDunningLetter", value); } }
        public BoYesNoEnum Corisptivi { get { return YN("Corisptivi"); } set { Set("Corisptivi", value); } }
        public BoYesNoEnum DeferredTax { get { return YN("DeferredTax"); } set { Set("DeferredTax", value); } }
        public string DocumentType { get { return S("DocumentType"); } set { Set("DocumentType", value); } }
        public DateTime DueDate { get { return T("DueDate"); } set { Set("DueDate", value); } }
        public ECDPostingTypeEnum ECDPostingType { get { return (ECDPostingTypeEnum)I("ECDPostingType"); } set { Set("ECDPostingType", value); } }
        public BoYesNoEnum ExcludeFromTaxReportControlStatementVAT { get { return YN("ExcludeFromTaxReportControlStatementVAT"); } set { Set("ExcludeFromTaxReportControlStatementVAT", value); } }
        public int ExposedTransNumber { get { return I("ExposedTransNumber"); } set { Set("ExposedTransNumber", value); } }
        public string Indicator { get { return S("Indicator"); } set { Set("Indicator", value); } }
        public BoYesNoEnum IsCostCenterTransfer { get { return YN("IsCostCenterTransfer"); } set { Set("IsCostCenterTransfer", value); } }
        public int LocationCode { get { return I("LocationCode"); } set { Set("LocationCode", value); } }
        public string Memo { get { return S("Memo"); } set { Set("Memo", value); } }
        public OperationCodeTypeEnum OperationCode { get { return (OperationCodeTypeEnum)I("OperationCode"); } set { Set("OperationCode", value); } }
        public string ProjectCode { get { return S("ProjectCode"); } set { Set("ProjectCode", value); } }
        public string Reference { get { return S("Reference"); } set { Set("Reference", value); } }
        public string Reference2 { get { return S("Reference2"); } set { Set("Reference2", value); } }
        public string Reference3 { get { return S("Reference3"); } set { Set("Reference3", value); } }
        public DateTime ReferenceDate { get { return T("ReferenceDate"); } set { Set("ReferenceDate", value); } }
        public BoYesNoEnum Report347 { get { return YN("Report347"); } set { Set("Report347", value); } }
        public BoYesNoEnum ReportEU { get { return YN("ReportEU"); } set { Set("ReportEU", value); } }
        public string ReportingSectionControlStatementVAT { get { return S("ReportingSectionControlStatementVAT"); } set { Set("ReportingSectionControlStatementVAT", value); } }
        public ResidenceNumberTypeEnum ResidenceNumberType { get { return (ResidenceNumberTypeEnum)I("ResidenceNumberType"); } set { Set("ResidenceNumberType", value); } }
        public int Series { get { return I("Series"); } set { Set("Series", value); } }
        public BoYesNoEnum StampTax { get { return YN("StampTax"); } set { Set("StampTax", value); } }
        public DateTime StornoDate { get { return T("StornoDate"); } set { Set("StornoDate", value); } }
        public DateTime TaxDate { get { return T("TaxDate"); } set { Set("TaxDate", value); } }
        public string TransactionCode { get { return S("TransactionCode"); } set { Set("TransactionCode", value); } }
        public BoYesNoEnum UseAutoStorno { get { return YN("UseAutoStorno"); } set { Set("UseAutoStorno", value); } }
        public DateTime VatDate { get { return T("VatDate"); } set { Set("VatDate", value); } }
    }

    public class JournalEntries_Lines : Lines
    {
        internal JournalEntries_Lines() : base("JournalEntries_Lines", "BTF1", "Line_ID") { }

        public string AccountCode { get { return S("AccountCode"); } set { Set("AccountCode", value); } }
        public string AdditionalReference { get { return S("AdditionalReference"); } set { Set("AdditionalReference", value); } }
        public int BPLID { get { return I("BPLID"); } set { Set("BPLID", value); } }
        public double BaseSum { get { return D("BaseSum"); } set { Set("BaseSum", value); } }
        public int BlockReason { get { return I("BlockReason"); } set { Set("BlockReason", value); } }
        public string ContraAccount { get { return S("ContraAccount"); } set { Set("ContraAccount", value); } }
        public string ControlAccount { get { return S("ControlAccount"); } set { Set("ControlAccount", value); } }
        public string CostingCode { get { return S("CostingCode"); } set { Set("CostingCode", value); } }
        public string CostingCode2 { get { return S("CostingCode2"); } set { Set("CostingCode2", value); } }
        public string CostingCode3 { get { return S("CostingCode3"); } set { Set("CostingCode3", value); } }
        public string CostingCode4 { get { return S("CostingCode4"); } set { Set("CostingCode4", value); } }
        public string CostingCode5 { get { return S("CostingCode5"); } set { Set("CostingCode5", value); } }
        public double Credit { get { return D("Credit"); } set { Set("Credit", value); } }
        public double CreditSys { get { return D("CreditSys"); } set { Set("CreditSys", value); } }
        public double Debit { get { return D("Debit"); } set { Set("Debit", value); } }
        public double DebitSys { get { return D("DebitSys"); } set { Set("DebitSys", value); } }
        public DateTime DueDate { get { return T("DueDate"); } set { Set("DueDate", value); } }
        public int ExposedTransNumber { get { return I("ExposedTransNumber"); } set { Set("ExposedTransNumber", value); } }
        public double FCCredit { get { return D("FCCredit"); } set { Set("FCCredit", value); } }
        public string FCCurrency { get { return S("FCCurrency"); } set { Set("FCCurrency", value); } }
        public double FCDebit { get { return D("FCDebit"); } set { Set("FCDebit", value); } }
        public string FederalTaxID { get { return S("FederalTaxID"); } set { Set("FederalTaxID", value); } }
        public double GrossValue { get { return D("GrossValue"); } set { Set("GrossValue", value); } }
        public string LineMemo { get { return S("LineMemo"); } set { Set("LineMemo", value); } }
        public int LocationCode { get { return I("LocationCode"); } set { Set("LocationCode", value); } }
        public BoYesNoEnum PaymentBlock { get { return YN("PaymentBlock"); } set { Set("PaymentBlock", value); } }
        public string ProjectCode { get { return S("ProjectCode"); } set { Set("ProjectCode", value); } }
        public string Reference1 { get { return S("Reference1"); } set { Set("Reference1", value); } }
        public string Reference2 { get { return S("Reference2"); } set { Set("Reference2", value); } }
        public DateTime ReferenceDate1 { get { return T("ReferenceDate1"); } set { Set("ReferenceDate1", value); } }
        public DateTime ReferenceDate2 { get { return T("ReferenceDate2"); } set { Set("ReferenceDate2", value); } }
        public string ShortName { get { return S("ShortName"); } set { Set("ShortName", value); } }
        public double SystemBaseAmount { get { return D("SystemBaseAmount"); } set { Set("SystemBaseAmount", value); } }
        public double SystemVatAmount { get { return D("SystemVatAmount"); } set { Set("SystemVatAmount", value); } }
        public string TaxCode { get { return S("TaxCode"); } set { Set("TaxCode", value); } }
        public DateTime TaxDate { get { return T("TaxDate"); } set { Set("TaxDate", value); } }
        public string TaxGroup { get { return S("TaxGroup"); } set { Set("TaxGroup", value); } }
        public BoTaxPostAccEnum TaxPostAccount { get { return (BoTaxPostAccEnum)I("TaxPostAccount"); } set { Set("TaxPostAccount", value); } }
        public double VatAmount { get { return D("VatAmount"); } set { Set("VatAmount", value); } }
        public DateTime VatDate { get { return T("VatDate"); } set { Set("VatDate", value); } }
        public BoYesNoEnum VatLine { get { return YN("VatLine"); } set { Set("VatLine", value); } }
        public BoYesNoEnum WTLiable { get { return YN("WTLiable"); } set { Set("WTLiable", value); } }
        public BoYesNoEnum WTRow { get { return YN("WTRow"); } set { Set("WTRow", value); } }
    }

    /// <summary>Attachments (OATC) with one line per file (ATC1); Add and Update copy each line's file into the company's attachments folder.</summary>
    public class Attachments2 : BusinessObject
    {
        internal Attachments2(Company company) : base(company, BoObjectTypes.oAttachments2, "Attachments2", "OATC", "AbsEntry", true)
        {
            Lines = AddLines(new Attachments2_Lines());
        }

        public Attachments2_Lines Lines { get; private set; }

        internal override string Validate()
        {
            string target = Company.AttachMentPath;
            foreach (Row line in Lines.Filled)
            {
                string file = Convert.ToString(line["FileName"]) + "." + Convert.ToString(line["FileExtension"]);
                string source = Path.Combine(Convert.ToString(line["SourcePath"]) ?? string.Empty, file);
                if (!File.Exists(source))
                {
                    return "Attachment file not found: " + source;
                }
                if (target.Length > 0 && !string.Equals(Path.GetFullPath(source), Path.GetFullPath(Path.Combine(target, file))))
                {
                    File.Copy(source, Path.Combine(target, file), true);
                }
            }
            return base.Validate();
        }
    }

    public class Attachments2_Lines : Lines
    {
        internal Attachments2_Lines() : base("Attachments2_Lines", "ATC1", "Line") { }

        public string SourcePath { get { return S("SourcePath"); } set { Set("SourcePath", value); } }
        public string FileName { get { return S("FileName"); } set { Set("FileName", value); } }
        public string FileExtension { get { return S("FileExtension"); } set { Set("FileExtension", value); } }
    }

    /// <summary>Saved queries (OUQR), keyed by IntrnalKey within a category.</summary>
    public class UserQueries : BusinessObject
    {
        internal UserQueries(Company company) : base(company, BoObjectTypes.oUserQueries, "UserQueries", "OUQR", "IntrnalKey", true) { }

        public int InternalKey { get { return I("IntrnalKey"); } }
        public int QueryCategory { get { return I("QCategory"); } set { Set("QCategory", value); } }
        public string QueryDescription { get { return S("QName"); } set { Set("QName", value); } }
        public string Query { get { return S("QString"); } set { Set("QString", value); } }

        public bool GetByKey(object QueryKey, object QueryCategory)
        {
            return Load("\"IntrnalKey\" = @p0 AND \"QCategory\" = @p1", Convert.ToInt64(QueryKey), Convert.ToInt64(QueryCategory));
        }
    }

    /// <summary>Saved query categories (OQCN).</summary>
    public class QueryCategories : BusinessObject
    {
        internal QueryCategories(Company company) : base(company, BoObjectTypes.oQueryCategories, "QueryCategories", "OQCN", "CategoryId", true) { }

        public int Code { get { return I("CategoryId"); } }
        public string Name { get { return S("CatName"); } set { Set("CatName", value); } }
        public string Permissions { get { return S("PermMask"); } set { Set("PermMask", value); } }
    }

    /// <summary>The user tables of the company (those OUTB lists).</summary>
    public class UserTables
    {
        private readonly Company company;

        internal UserTables(Company company)
        {
            this.company = company;
        }

        private List<string> Names
        {
            get
            {
                var names = new List<string>();
                if (company.TableExists("OUTB"))
                {
                    var rs = new Recordset(company);
                    rs.DoQuery("SELECT \"TableName\" FROM \"OUTB\" ORDER BY \"TableName\"");
                    for (; !rs.EoF; rs.MoveNext())
                    {
                        names.Add(Convert.ToString(rs.Fields.Item(0).Value));
                    }
                }
                return names;
            }
        }

        public int Count
        {
            get { return Names.Count; }
        }

        /// <summary>By position or by name (without the @).</summary>
        public UserTable Item(object Index)
        {
            List<string> names = Names;
            string name = Index is string s ? names.Find(n => n.Equals(s.TrimStart('@'), StringComparison.OrdinalIgnoreCase)) : (Convert.ToInt32(Index) < names.Count ? names[Convert.ToInt32(Index)] : null);
            if (name == null)
            {
                throw new COMException("User table not found: " + Index, -1);
            }
            return new UserTable(company, name);
        }
    }

    public interface IUserTable
    {
        string TableName { get; }
        string Name { get; set; }
        string Code { get; set; }
        UserFields UserFields { get; }
        bool GetByKey(object Code);
        int Add();
        int Update();
        int Remove();
    }

    /// <summary>The rows of a user table (@NAME): Code, Name and the U_ fields.</summary>
    public class UserTable : BusinessObject, IUserTable
    {
        internal UserTable(Company company, string name) : base(company, BoObjectTypes.oUserTables, name, "@" + name, "Code", false)
        {
            TableName = name;
        }

        public string TableName { get; private set; }
        public string Code { get { return S("Code"); } set { Set("Code", value); } }
        public string Name { get { return S("Name"); } set { Set("Name", value); } }
    }

    /// <summary>The SBObob helper object: answers as one-row recordsets.</summary>
    public class SBObob
    {
        private readonly Company company;

        internal SBObob(Company company)
        {
            this.company = company;
        }

        /// <summary>The date the text gives.</summary>
        public Recordset Format_StringToDate(string Date)
        {
            var rs = new Recordset(company);
            rs.Fill(new[] { "Date" }, new object[] { DateTime.Parse(Date, CultureInfo.CurrentCulture) });
            return rs;
        }

        /// <summary>The item's price (column 0) and currency (column 1) for the business partner, as CompanyService.GetItemPrice gives them.</summary>
        public Recordset GetItemPrice(string CardCode, string ItemCode, double Amount, DateTime Date)
        {
            var prices = company.GetCompanyService();
            ItemPriceParams query = prices.GetDataInterface(CompanyServiceDataInterfaces.csdiItemPriceParams);
            query.CardCode = CardCode;
            query.ItemCode = ItemCode;
            query.InventoryQuantity = Amount;
            query.Date = Date;
            ItemPriceReturnParams price = prices.GetItemPrice(query);
            var rs = new Recordset(company);
            rs.Fill(new[] { "Price", "Currency" }, new object[] { price.Price, price.Currency });
            return rs;
        }
    }
}
