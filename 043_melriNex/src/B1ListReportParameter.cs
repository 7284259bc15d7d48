namespace melriNex
{
    /// <summary>
    /// The user parameters of the portal's reports (queries), by report and sort order.
    /// </summary>
    public class B1ListReportParameter : ListForm
    {
        private const string PARAMETERS_QUERY =
            "SELECT T0.[U_PortalQueryID], T0.[U_ParamSortOrder], T0.[Code], T0.[U_ParamName], T0.[U_Label], T0.[U_DataType], T0.[U_DefaultValue], T0.[U_SaveValues], T0.[U_ValidationRegEx] " +
            "FROM [@ZEDS_USERPARAMS] T0 ORDER BY T0.[U_PortalQueryID], T0.[U_ParamSortOrder]";

        public B1ListReportParameter(SAPbouiCOM.Application sboApplication, string connectionString)
            : base("B1ListReportParameter", "Report Parameters")
        {
            this.sboApplication = sboApplication;
            this.connectionString = connectionString;
        }

        protected override string Query
        {
            get { return PARAMETERS_QUERY; }
        }
    }
}
