namespace melriNex
{
    /// <summary>
    /// Every business partner contact and employee who can be a portal user, with the parent key
    /// (card code or employee), the child key (contact or employee) and whether the login is
    /// enabled.
    /// </summary>
    public class B1UsersBulk : ListForm
    {
        private const string USERS_QUERY =
            "SELECT 'BPContact' AS UserType, T0.[CardCode] AS ParentKey, CAST(T0.[CntctCode] AS nvarchar(11)) AS ChildKey, T0.[Name], T0.[E_MailL] AS Email, T0.[U_v33_IsLoginEnabled] AS LoginEnabled FROM OCPR T0 " +
            "UNION ALL " +
            "SELECT 'Employee', CAST(T1.[empID] AS nvarchar(11)), CAST(T1.[empID] AS nvarchar(11)), T1.[firstName] + ' ' + T1.[lastName], T1.[email], T1.[U_v33_IsLoginEnabled] FROM OHEM T1 " +
            "ORDER BY UserType, ParentKey";

        public B1UsersBulk(SAPbouiCOM.Application sboApplication, string connectionString)
            : base("B1UsersBulk", "Portal Users (Business Partners and Employees)")
        {
            this.sboApplication = sboApplication;
            this.connectionString = connectionString;
        }

        protected override string Query
        {
            get { return USERS_QUERY; }
        }
    }
}
