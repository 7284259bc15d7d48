using B1ServerEnabler.Utils;

namespace melriNex
{
    /// <summary>
    /// The portal users of the company: the employees whose login is enabled (the user list query
    /// of the licence administration).
    /// </summary>
    public class B1UserList : ListForm
    {
        public B1UserList(SAPbouiCOM.Application sboApplication, string connectionString)
            : base("B1UserList", "Portal Users")
        {
            this.sboApplication = sboApplication;
            this.connectionString = connectionString;
        }

        protected override string Query
        {
            get { return Queries.getQuery(QueryName.GetUsers); }
        }
    }
}
