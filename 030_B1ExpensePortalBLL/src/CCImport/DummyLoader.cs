/*
 * Returns a fixed ImportResults whatever fileName, templateName or reader hold; only employeeId
 * and isAdminImport reach the output, as ImportedBy and ImportedByAdmin. The nine canned lines
 * cover every LineImportStatusEnum value: one header, six Ok lines, one Fail and one Skip. It
 * implements ICreditCardLoader but not ICustomCreditCardLoader, so the factory's reflection scan
 * does not pick it up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using B1ExpensePortal.DOL;

namespace B1ExpensePortal.BLL.CCImport
{
	public class DummyLoader : ICreditCardLoader
	{
		public string Name { get; set; }

		public string Description { get; set; }

		public ImportResults Load(string fileName, string templateName, int employeeId, bool isAdminImport, System.IO.TextReader reader)
		{
			var ret = new ImportResults()
			{
				FileName = "BoA_Visa_May2015.csv",
				NumberOfLinesInFile = 8,
				FileTemplateName = "Bank of America Visa"
			};

			ret.CCImportData = new ExpenseClaimCreditCardImport()
			{
				ImportedBy = employeeId.ToString(),
				NumberOfLinesImported = "7",
				NumberOfLinesFailed = "2",
				ImportedByAdmin = isAdminImport ? "Y" : "N",
			};

			var lines = new List<LineResult>();
			lines.Add(new LineResult()
				{
					LineNum = 1,
					Status = LineImportStatusEnum.Header,
					RawContents = "TRANS DATE, POST DATE, REF#, CARD REF NO, DETAILS, CREDIT, CHARGE "
				}
				);

			// Only this line carries CCLineData; the other Ok lines leave it null.
			lines.Add(new LineResult()
				{
					LineNum = 2,
					Status = LineImportStatusEnum.Ok,
					RawContents = "10/20/2014, 10/22/2014, 7366355373, 4544, WESTJET     CALGARY, , 545.45 ",
					CCLineData = new ExpenseClaimCreditCardImportLine()
					{
						CreditCardImportCode = "??",
						CreditCardName = "VISA",
						EmployeeCompanyIssuedCreditCardId = "??",
						IsCredit = "F",
						TransactionDate = new DateTime(2014, 10, 20),
						TransactionDetails = "WESTJET       CALGARY",
						TransactionId = "7366355373",
						Amount = Convert.ToDecimal(545.45)
					}
				}
				);
			lines.Add(new LineResult()
				{
					LineNum = 3,
					Status = LineImportStatusEnum.Ok,
					RawContents = "10/21/2014, 10/22/2014, 6635637376, 3884, EXXONMOBIL   LOS ANGELES  CA, , 72.22 "
				}
				);
			lines.Add(new LineResult()
				{
					LineNum = 4,
					Status = LineImportStatusEnum.Ok,
					RawContents = "10/21/2014, 10/23/2014, 6637458945, 7736, UNITED AIRLINES    HOUSTON    TX, , 345.67"
				}
				);
			lines.Add(new LineResult()
				{
					LineNum = 5,
					Status = LineImportStatusEnum.Fail,
					RawContents = "10/21/2014, 10/23/2014, 6637458945, 7736, IHOP    HOUST"
				}
				);

			lines.Add(new LineResult()
				{
					LineNum = 6,
					Status = LineImportStatusEnum.Ok,
					RawContents = "10/21/2014, 10/22/2014, 6637458945, 8834, UNITED AIRLINES    HOUSTON    TX, 345.67"
				}
				);
			lines.Add(new LineResult()
				{
					LineNum = 7,
					Status = LineImportStatusEnum.Ok,
					RawContents = "10/21/2014, 10/22/2014, 6637458945, 8836, UNITED AIRLINES    HOUSTON    TX, , 345.67"
				}
				);

			lines.Add(new LineResult()
				{
					LineNum = 8,
					Status = LineImportStatusEnum.Ok,
					RawContents = "10/24/2014, 10/26/2014, 7476363636, 8789, ESSO   MT. PEARL NL, , 65.01"
				}
				);
			
			// Skip status counts toward neither NumberOfLinesImportable nor NumberOfLinesFailed.
			lines.Add(new LineResult()
				{
					LineNum = 9,
					Status = LineImportStatusEnum.Skip,
					RawContents = "10/25/2014, 10/25/2014, 00938387373, 9999, Annual Fee, , 100.00"
				}
				);

			ret.Lines = lines;

			return ret;
		}
	}
}
