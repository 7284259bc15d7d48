namespace melriNex
{
    /// <summary>
    /// The expense portal's credit card imports, newest first: who imported which file when, with
    /// which template, and how many lines were imported and failed.
    /// </summary>
    public class CreditCardLog : ListForm
    {
        private const string IMPORTS_QUERY =
            "SELECT T0.[Code], T0.[U_ImportDate], T0.[U_CCImportCode], T0.[U_ImportedByEmpId], T0.[U_ImportedByAdmin], T0.[U_TemplateId], T0.[U_NumLinesImported], T0.[U_NumLinesFailed] " +
            "FROM [@ZEDS_EXPCCIMPORT] T0 ORDER BY T0.[U_ImportDate] DESC";

        public CreditCardLog(SAPbouiCOM.Application sboApplication, string connectionString)
            : base("CreditCardLog", "Credit Card Import Log")
        {
            this.sboApplication = sboApplication;
            this.connectionString = connectionString;
        }

        protected override string Query
        {
            get { return IMPORTS_QUERY; }
        }
    }
}
