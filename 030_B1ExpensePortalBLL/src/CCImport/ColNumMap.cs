/*
 * Maps each template field to the zero-based column index that the loader passes to CsvHelper's
 * GetField, and picks the method used to decide whether a row is a credit. Template XML
 * deserializes into it, so any value the XML leaves out keeps its default here.
 */
using System.Xml.Serialization;

namespace B1ExpensePortal.BLL.CCImport
{
    public class ColNumMap
    {
        /// <summary>
        /// Every column index defaults to 0, so a field the template never maps reads the first
        /// column of the row.
        /// </summary>
        public int TransactionDateColNum { get; set; } = 0;
        public int TransactionIdColNum { get; set; } = 0;
        public int TransactionDetailsColNum { get; set; } = 0;
        public int DebitAmountColNum { get; set; } = 0;

        private CreditMethodEnum _creditDeterminationMethod = CreditMethodEnum.SeparateColumns;
        public CreditMethodEnum CreditDeterminationMethod
        {
            get
            {
                return this._creditDeterminationMethod;
            }
            set
            {
                this._creditDeterminationMethod = value;
            }
        }

        public int CreditAmountColNum { get; set; } = 0;
        public int CreditIdentifierColNum { get; set; } = 0;
        /// <summary>
        /// Used only by the IdentifyingColumn method, where it is compared with an ordinal,
        /// case-sensitive Equals against the identifier column.
        /// </summary>
        public string CreditIdentifierMatchString { get; set; }
        /// <summary>
        /// -1 means the file has no employee column, and the loader reads an employee ID only when
        /// this is not -1.
        /// </summary>
        private int _employeeIdColNum = -1;
        public int EmployeeIdColNum
        {
            get { return _employeeIdColNum; }
            set { _employeeIdColNum = value; }
        }
    }
}
