/*
 * Holds the outcome of one file import: file metadata, the import header record and one LineResult
 * per input line. Counts are worked out again from Lines on every read. SetEmployeeForImport
 * writes an id into the parsed data of lines that imported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using B1ExpensePortal.DOL;

namespace B1ExpensePortal.BLL.CCImport
{
	public class ImportResults
	{
		public string FileName {get;set;}
		public string FileTemplateName {get;set;}
		public int NumberOfLinesInFile { get; set; }
		public string ErrorMessage { get; set; }
		public ExpenseClaimCreditCardImport CCImportData { get; set; }

		private List<LineResult> _lines = new List<LineResult>();
		public List<LineResult> Lines { get { return _lines; } set { _lines = value; } }

		/// <summary>
		/// A null Lines gives 0. Only Ok lines count, so 3 Ok, 1 Fail and 1 Header give 3.
		/// </summary>
		public int NumberOfLinesImportable
		{
			get
			{
				if (this.Lines != null)
				{
					return this.Lines.Where(n => n.Status == LineImportStatusEnum.Ok).Count();
				}

				return 0;
			}
		}

		public int NumberOfLinesFailed
		{
			get
			{
				if (this.Lines != null)
				{
					return this.Lines.Where(n => n.Status == LineImportStatusEnum.Fail).Count();
				}

				return 0;
			}
		}

		/// <summary>
		/// Requires Lines to be non-null and every Ok line to have CCLineData. It overwrites
		/// EmployeeCompanyIssuedCreditCardId with the id's decimal text on each Ok line.
		/// </summary>
		public void SetEmployeeForImport(int id)
		{
			foreach (var l in this.Lines)
			{
				if (l.Status == LineImportStatusEnum.Ok)
				{
					l.CCLineData.EmployeeCompanyIssuedCreditCardId = id.ToString();
				}
			}
		}
	}
}
