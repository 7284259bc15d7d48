/*
 * String constants for the expense module: a query path prefix, the names of two expense APIs,
 * labels for segments, dimensions, rules and field kinds, and key names such as CURRENT_CLAIM and
 * PROJECT_LIST.
 */
namespace B1ExpensePortal.BLL {
    public class ExpenseConstants {
        /// <summary>
        /// Prefix matching query paths such as "Expense/ExpenseUsers.aspx".
        /// </summary>
        public const string QUERY_CATEGORY = "Expense/";
        //Expense Apis
        public const string EXPENSE_GL_DETERMINATION_API = "EXPENSE_GL_DETERMINATION";
        public const string CREDIT_CARD_LINES = "CREDIT_CARD_LINES";
        

        public const string SEGMENT = "Segment";
        public const string DIMENSION = "Dimension";
        public const string USER = "User";
        public const string EXPENSE_TYPE = "Expense TYpe";
        
        public const string PROMPT = "Prompt";
        public const string FIXED = "Fixed";
        public const string OPTIONAL_FIELD = "Optional Field";
        public const string VALUE_IDENTIFIER = "Value";
        public const string RULE_IDENTIFIER = "Rule";
        public const string REQUEST = "Request";
        public const string CLAIM = "Claim";
        public const string CREDIT_CARD_IMPORT_RESULTS = "CCImportFileResults";


        /// <summary>
        /// Page name only, without the QUERY_CATEGORY prefix.
        /// </summary>
        public const string METADATA_QUERY = "ExpenseConfiguredUdfs.aspx";

        public const string CONFIGUREDUDFS = "CONFIGUREDUDFS";
        public const string APPROVERS = "APPROVERS";
        public const string EXPENSE_TYPES = "EXPENSE_TYPES";
        public const string EXPENSE_PAIDBY = "EXPENSE_PAIDBY";
        public const string EXPENSE_STATUSES = "EXPENSE_STATUSES";

        public const string CURRENT_REQUEST = "CURRENT_REQUEST";
        public const string CURRENT_CLAIM = "CURRENT_CLAIM";
        public const string EXPENSE_MESSAGES = "EXPENSE_MESSAGES";
        public const string PROJECT_LIST = "PROJECT_LIST";
        public const string EXPENSE_CATEGORIES = "EXPENSE_CATEGORIES";
    }
}
