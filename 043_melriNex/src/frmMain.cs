namespace melriNex
{
    /// <summary>
    /// The InterConnect manager: the integration messages not yet archived, newest first.
    /// </summary>
    public class frmMain : ListForm
    {
        private const string MESSAGES_QUERY =
            "SELECT [Id], [DateReceived], [MessageTypeId], [DocumentId], [Subject], [FolderId], [LinkedBusinessOneType], [LinkedBusinessOneKey], [ProcessingMessage] " +
            "FROM [V33_Message] WHERE [Archived] = 0 ORDER BY [DateReceived] DESC";

        public frmMain()
            : base("frmMain", "InterConnect Manager")
        {
        }

        /// <summary>
        /// The integration database.
        /// </summary>
        public string ConnectionString
        {
            get { return this.connectionString; }
            set { this.connectionString = value; }
        }

        /// <summary>
        /// The company database.
        /// </summary>
        public string B1ConnectionString { get; set; }

        public SAPbouiCOM.Application SboApplication
        {
            get { return this.sboApplication; }
            set { this.sboApplication = value; }
        }

        protected override string Query
        {
            get { return MESSAGES_QUERY; }
        }
    }
}
