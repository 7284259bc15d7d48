namespace Portals.Shared.Dashboard.BLL
{
    /// <summary>
    /// Holds one page of query output; TotalRows is the full record count, so it can exceed the
    /// number of rows carried in Data.
    /// </summary>
    public class BaseQueryResult
    {

        /// <summary>
        /// Total count of data rows/records
        /// </summary>
        public int TotalRows { get; set; }

        /// <summary>
        /// Fields that data rows consist of
        /// </summary>
        public object[] DataFields { get; set; }

        /// <summary>
        /// Meta data i.e. Control, Label as defined in SAP B1 Visual Query
        /// </summary>
        public object[] Columns { get; set; }

        #region B1 FilterQueryResult Additional Fields

        /// <summary>
        /// FilterQueryResult.Id or CashFlowMenu.Code
        /// </summary>
        public string MenuId { get; set; }

        /// <summary>
        /// Error message
        /// </summary>
        public string Message { get; set; }

        #endregion

        /// <summary>
        /// First result in the result set
        /// </summary>
        public object First { get; set; }

        /// <summary>
        /// Query result data set
        /// </summary>
        public object Data { get; set; }
    }
}
