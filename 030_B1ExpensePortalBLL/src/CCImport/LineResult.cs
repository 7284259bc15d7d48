/*
 * Result for one input line: its number, status, raw text, error details and, when parsed, the
 * import line record.
 */
using B1ExpensePortal.DOL;

namespace B1ExpensePortal.BLL.CCImport
{
	public class LineResult
	{
		public int LineNum { get; set; }
		public LineImportStatusEnum Status { get; set; }
		public string ErrorMessage { get; set; }
		public string ErrotStackTrace { get; set; }
		public string RawContents { get; set; }
		public ExpenseClaimCreditCardImportLine CCLineData { get; set; }
	}
}
