using System;
using System.IO;
using System.Linq;
using B1ExpensePortal.BLL.CCImport;
using Xunit;

namespace Suite.Tests.ExpensePortal
{
    public class CreditCardImportTests
    {
        // Writes the template into a folder of its own, as the portal's template directory, and
        // imports the CSV through the factory's importer.
        private static ImportResults Import(CsvTemplateDef template, string csv)
        {
            template.Name = Guid.NewGuid().ToString("N");
            string dir = Path.Combine(Path.GetTempPath(), "cctemplates-" + template.Name);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "card.template"), template.ToXML());
            CreditCardImportFactory.Initialize(dir);
            return CreditCardImportFactory.CreateCreditCardImporter().LoadCSVFromString("statement.csv", template.Name, 12, false, csv);
        }

        private static CsvTemplateDef Columns(CreditMethodEnum method)
        {
            var template = new CsvTemplateDef { CreditCardName = "Corporate Visa" };
            template.ColumnMap = new ColNumMap { TransactionDateColNum = 0, TransactionIdColNum = 1, TransactionDetailsColNum = 2, DebitAmountColNum = 3, CreditAmountColNum = 4, CreditIdentifierColNum = 4, CreditDeterminationMethod = method };
            return template;
        }

        [Fact]
        public void Statement_IsImportedLineByLine_WithOkSkipAndErrorLines()
        {
            var template = Columns(CreditMethodEnum.IdentifyingColumn);
            template.ColumnMap.CreditIdentifierMatchString = "CR";
            template.Config.DateFormatString = "dd.MM.yyyy";
            template.SkipRowRules.Add(new SkipRowRule { RuleName = "payments", ColumnNumber = 2, MatchRegEx = "^PAYMENT" });

            ImportResults results = Import(template,
                "Date,Id,Details,Amount,Type\n" +
                "03.01.2024,T1,Hotel,120.50,DR\n" +
                "04.01.2024,T2,Refund,30.00,CR\n" +
                "05.01.2024,T3,PAYMENT THANK YOU,500.00,CR\n" +
                "01/06/2024,T4,Taxi,15.00,DR\n" +
                "no delimiter here\n");

            Assert.Equal(new[] { LineImportStatusEnum.Ok, LineImportStatusEnum.Ok, LineImportStatusEnum.Skip, LineImportStatusEnum.Fail, LineImportStatusEnum.Fail },
                results.Lines.Select(l => l.Status).ToArray());
            var hotel = results.Lines[0].CCLineData;
            Assert.Equal(new DateTime(2024, 1, 3), hotel.TransactionDate);
            Assert.Equal(("T1", "Hotel", "Corporate Visa", 120.50m, "N", "Debit"), (hotel.TransactionId, hotel.TransactionDetails, hotel.CreditCardName, hotel.Amount.Value, hotel.IsCredit, hotel.TransactionType));
            Assert.Equal(("Y", "Credit", 30.00m), (results.Lines[1].CCLineData.IsCredit, results.Lines[1].CCLineData.TransactionType, results.Lines[1].CCLineData.Amount.Value));
            Assert.Contains("Transaction Date", results.Lines[3].ErrorMessage);
            Assert.Contains("delimiter", results.Lines[4].ErrorMessage);

            Assert.Equal(5, results.NumberOfLinesInFile);
            var header = results.CCImportData;
            Assert.Equal(("2", "2", "12", template.Name, "N"), (header.NumberOfLinesImported, header.NumberOfLinesFailed, header.ImportedBy, header.TemplateId, header.ImportedByAdmin));
            Assert.Equal(header.CreditCardImportCode, hotel.CreditCardImportCode);
        }

        [Theory]
        [InlineData(CreditMethodEnum.NegativeAmount, "-45.10", "", "Y", "45.10")]
        [InlineData(CreditMethodEnum.NegativeAmount, "45.10", "", "N", "45.10")]
        [InlineData(CreditMethodEnum.PositiveAmount, "45.10", "", "Y", "45.10")]
        [InlineData(CreditMethodEnum.SeparateColumns, "", "40.00", "Y", "40.00")]
        [InlineData(CreditMethodEnum.SeparateColumns, "25.00", "", "N", "25.00")]
        public void CreditOrDebit_FollowsTheTemplatesMethod(CreditMethodEnum method, string debit, string credit, string isCredit, string amount)
        {
            ImportResults results = Import(Columns(method), "Date,Id,Details,Debit,Credit\n01/02/2024,T1,Item," + debit + "," + credit + "\n");

            var line = results.Lines.Single().CCLineData;
            Assert.Equal((isCredit, decimal.Parse(amount, System.Globalization.CultureInfo.InvariantCulture)), (line.IsCredit, line.Amount.Value));
        }

        [Theory]
        [InlineData("01/31/2024", false, LineImportStatusEnum.Ok)]
        [InlineData("31/01/2024", false, LineImportStatusEnum.Fail)]
        [InlineData(" 01/31/2024", false, LineImportStatusEnum.Fail)]
        [InlineData(" 01/31/2024", true, LineImportStatusEnum.Ok)]
        public void DefaultDateFormat_IsMonthFirst_AndSpacesPassOnlyWhenTrimmed(string date, bool trim, LineImportStatusEnum expected)
        {
            var template = Columns(CreditMethodEnum.NegativeAmount);
            template.Config.TrimFields = trim;

            ImportResults results = Import(template, "Date,Id,Details,Debit\n" + date + ",T1,Item,10.00\n");

            Assert.Equal(expected, results.Lines.Single().Status);
            if (expected == LineImportStatusEnum.Ok)
                Assert.Equal(new DateTime(2024, 1, 31), results.Lines.Single().CCLineData.TransactionDate);
        }
    }
}
