/*
 * Parses a credit card CSV under one CsvTemplateDef into ImportResults, where each data record
 * becomes a LineResult marked Ok, Skip or Fail, and each Ok line carries an
 * ExpenseClaimCreditCardImportLine. Load drives the reader, and for each record LoadLine applies
 * the skip rules and then ParseLineForData. ParseLineForData reads the date, ID, details, amount,
 * credit flag and optional employee ID from the columns in the template's ColumnMap. The import
 * header and all its lines share one generated GUID as their import code. Field failures are
 * logged and rethrown as CreditCardImportException, and LoadLine turns them into a failed line so
 * the rest of the file still loads.
 */
using B1ExpensePortal.DOL;
using Portals.Shared.Locale;
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

using CsvHelper;

namespace B1ExpensePortal.BLL.CCImport
{
    public class TemplateCSVLoader : ICreditCardLoader
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Must be set before Load, because every parse step reads its column map and config.
        /// </summary>
        public CsvTemplateDef Template { get; set; }
        public ImportResults Load(string fileName, string templateName, int employeeId, bool isAdminImport, TextReader csvReader)
        {
            log.Debug(string.Format("TemplateCsvLoader: Loading csv file '{0}' into import results using template '{1}'.", fileName, templateName));
            ImportResults results = new ImportResults() {
                FileName = fileName,
                FileTemplateName = templateName
            };

            // A new GUID for each Load links the header record to each of its lines.
            string importId = Guid.NewGuid().ToString();

            var cfg = Template.GetConfig();

            CsvReader csv = new CsvReader(csvReader, cfg);
            int lineCount = 0;
            // The header record is read here, so lineCount counts data records starting at 0.
            if (cfg.HasHeaderRecord) csv.Read();
            while (csv.Read())
            {
                log.Debug(string.Format("TemplateCsvLoader: Loading line #{0}", lineCount));
                LineResult result = LoadLine(csv, lineCount, importId);
                results.Lines.Add(result);
                lineCount++;
            }
            // Counts every data record that was read, skipped and failed ones included; empty
            // records dropped by ShouldSkipRecord are not counted.
            results.NumberOfLinesInFile = lineCount;

            // Built after the loop because its line counts come from the finished Lines list. The
            // counts are stored as strings and the admin flag as Y or N.
            results.CCImportData = new ExpenseClaimCreditCardImport() {
                CreditCardImportCode = importId,
                NumberOfLinesImported = results.NumberOfLinesImportable.ToString(),
                ImportDate = DateTime.Now,
                NumberOfLinesFailed = results.NumberOfLinesFailed.ToString(),
                ImportedBy = employeeId.ToString(),
                TemplateId = results.FileTemplateName,
                ImportedByAdmin = isAdminImport ? "Y" : "N"
            };
            log.Debug(
                string.Format("TemplateCsvLoader: Found {0} of {1} lines importable for file '{2}'.",
                    results.CCImportData.NumberOfLinesImported, lineCount, fileName));

            return results;
        }

        private LineResult LoadLine(CsvReader csv, int lineCount, string importId)
        {
            LineResult result = new LineResult();
            result.LineNum = lineCount;
            // RawRecord keeps the unparsed text, so a failed line can be shown as it appeared in
            // the file.
            result.RawContents = csv.Parser.RawRecord;

            try
            {
                // A single field means the delimiter never split the row. For example, "a;b;c"
                // read with "," gives one field, so the line fails with a hint about the
                // delimiter.
                if (csv.Parser.Count == 1)
                    throw new CreditCardImportException($"Failed to find any columns in the current row.  Check to see that the delimiter is specified correctly.");

                if(ShouldProcessLine(csv))
                {
                    result.CCLineData = ParseLineForData(csv, importId);
                    result.Status = LineImportStatusEnum.Ok;
                }
                else
                {
                    result.Status = LineImportStatusEnum.Skip;
                }
            }
            catch (System.Exception ex)
            {
                // Catching every exception keeps one bad row from aborting the file. The row is
                // recorded as Fail with its message and stack trace.
                log.Debug("TemplateCSVLoader: Failed loading line with error.", ex);
                result.ErrorMessage = ex.Message;
                result.ErrotStackTrace = ex.StackTrace;
                result.Status = LineImportStatusEnum.Fail;
            }

            return result;
        }

        /// <summary>
        /// Returns false on the first rule whose regex matches its column. Rules are tried in list
        /// order, and i numbers them from 0 for the error messages. A column number above the row's
        /// field count, or a failing read or regex, throws and so fails the line rather than
        /// skipping it.
        /// </summary>
        private bool ShouldProcessLine(CsvReader csv)
        {
            if (!Template.HasSkipRules)
                return true;
            int i = 0;
            foreach(var rule in Template.SkipRowRules)
            {
                if(rule.ColumnNumber > csv.Parser.Count)
                {
                    throw new CreditCardImportException(
                        string.Format("SkipRowRule #{0} references column number {1} which exceeds the available column count of {2}.",
                        i, rule.ColumnNumber, csv.Parser.Count));

                }
                try
                {
                    // IsMatch finds the pattern anywhere in the field unless the regex is
                    // anchored. For example, the pattern "Payment" skips a row whose column reads
                    // "Online Payment Received".
                    if(Regex.IsMatch(csv.GetField<string>(rule.ColumnNumber), rule.MatchRegEx))
                    {
                        log.Debug(string.Format("TemplateCSVLoader: Skipping line based on SkipRowRule RegEx '{0}' for column #{1}.", rule.MatchRegEx, rule.ColumnNumber));
                        return false;
                    }
                }
                catch (System.Exception ex)
                {
                    string msg = string.Format("Failed to parse column #{0} when processing SkipRowRule #{1} with Exception {2} - {3}.",
                        rule.ColumnNumber, i, ex.GetType().ToString(), ex.Message);
                    log.Error(msg, ex);
                    throw new CreditCardImportException(msg, ex);
                }

                i++;
            }
            return true;
        }

        private ExpenseClaimCreditCardImportLine ParseLineForData(CsvReader csv, string importId)
        {
            ExpenseClaimCreditCardImportLine ret = new ExpenseClaimCreditCardImportLine();
            ret.CreditCardImportCode = importId;
            // The date is read first and outside a local try, because GetTransactionDate already
            // wraps its own failures.
            ret.TransactionDate = GetTransactionDate(csv);

            try
            {
                ret.TransactionId = csv.GetField<string>(this.Template.ColumnMap.TransactionIdColNum);
            }
            catch(System.Exception ex)
            {
                string msg = string.Format("Failed to determine Transaction ID with Exception {0} - {1}.", ex.GetType().ToString(), ex.Message);
                log.Error(msg, ex);
                throw new CreditCardImportException(msg, ex);
            }

            // The card name comes from the template, not from the file.
            ret.CreditCardName = Template.CreditCardName;
            try
            {
                ret.TransactionDetails = csv.GetField<string>(this.Template.ColumnMap.TransactionDetailsColNum);
            }
            catch (System.Exception ex)
            {
                string msg = string.Format("Failed to determine Transaction Details with Exception {0} - {1}.", ex.GetType().ToString(), ex.Message);
                log.Error(msg, ex);
                throw new CreditCardImportException(msg, ex);
            }
            // The amount is never negative, so the sign survives only in IsCredit and
            // TransactionType.
            ret.Amount = DetermineLineAmount(csv);
            // IsLineIsCredit runs again on the next line and re-reads the same fields, so the two
            // flags always agree.
            ret.IsCredit = IsLineIsCredit(csv) ? "Y" : "N";
            ret.TransactionType = IsLineIsCredit(csv) ? "Credit" : "Debit";

            // Set the employee ID if that was specified in the mapping, otherwise we'll set it during processing in the
            // CCImportSystemHandler class.
            if(Template.ColumnMap.EmployeeIdColNum != -1)
            {
                try
                {
                    ret.EmployeeCompanyIssuedCreditCardId = csv.GetField<string>(this.Template.ColumnMap.EmployeeIdColNum);
                }
                catch(System.Exception ex)
                {
                    string msg = string.Format("Failed to determine the Employee ID with Exception {0} - {1}.", ex.GetType().ToString(), ex.Message);
                    log.Error(msg, ex);
                    throw new CreditCardImportException(msg, ex);
                }
            }
            return ret;
        }

        /// <summary>
        /// SeparateColumns reads the credit column for credits and the debit column otherwise;
        /// every other method reads the debit column. Under NegativeAmount, a debit field of
        /// "-42.50" makes the line a credit and yields 42.50. Under SeparateColumns, a credit field
        /// of "10.00" with a blank debit gives a credit of 10.00. A credit column that is blank or
        /// 0 makes the line a debit, read from the debit column.
        /// </summary>
        private decimal DetermineLineAmount(CsvReader csv)
        {
            decimal ret = 0;
            int colNum = -1;
            try
            {
                if (Template.ColumnMap.CreditDeterminationMethod == CreditMethodEnum.SeparateColumns)
                {
                    colNum = IsLineIsCredit(csv) ? Template.ColumnMap.CreditAmountColNum : Template.ColumnMap.DebitAmountColNum;
                }
                else
                    colNum = Template.ColumnMap.DebitAmountColNum;

                ret = csv.GetField<decimal>(colNum);
            }
            catch (System.Exception ex)
            {
                string msg = string.Format("Failed to determine line amount with Exception {0} - {1}.", ex.GetType().ToString(), ex.Message);
                log.Error(msg, ex);
                throw new CreditCardImportException(msg, ex);
            }

            return Math.Abs(ret);
        }
        /// <summary>
        /// Decides credit or debit by the template's CreditDeterminationMethod. A method value
        /// outside the four cases leaves the result false, which means debit.
        /// </summary>
        private bool IsLineIsCredit(CsvReader csv)
        {
            bool ret = false;

            try
            {
                decimal debitAmt = 0;
                // TryGetField leaves debitAmt at 0 when the field does not parse, so a blank or
                // non-numeric debit column never counts as a credit under the sign methods.
                csv.TryGetField<decimal>(Template.ColumnMap.DebitAmountColNum, out debitAmt);

                switch (Template.ColumnMap.CreditDeterminationMethod)
                {
                    case CreditMethodEnum.IdentifyingColumn:
                        string matchIn = csv.GetField<string>(Template.ColumnMap.CreditIdentifierColNum);
                        // An exact, case-sensitive ordinal comparison: "CR" does not match "cr",
                        // and does not match " CR" unless TrimFields removed the space.
                        ret = Template.ColumnMap.CreditIdentifierMatchString.Equals(matchIn);
                        break;
                    case CreditMethodEnum.NegativeAmount:
                        ret = (debitAmt < 0);
                        break;
                    case CreditMethodEnum.PositiveAmount:
                        // Under PositiveAmount, a debit-column value of 25.00 is a credit and
                        // -25.00 is a debit.
                        ret = (debitAmt > 0);
                        break;
                    case CreditMethodEnum.SeparateColumns:
                        decimal creditAmt = 0;
                        csv.TryGetField<decimal>(Template.ColumnMap.CreditAmountColNum, out creditAmt);
                        // Any nonzero credit field makes the row a credit, a negative one
                        // included; a blank or unparsable field counts as 0.
                        ret = creditAmt != 0;
                        break;
                }
            }
            catch (System.Exception ex)
            {
                string msg = string.Format("Failed to determine if line is a credit with Exception {0} - {1}.", ex.GetType().ToString(), ex.Message);
                log.Error(msg, ex);
                throw new CreditCardImportException(msg, ex);
            }

            return ret;
        }

        private DateTime GetTransactionDate(CsvReader csv)
        {
            try
            {
                // ParseExact with the invariant culture keeps the date format independent of the
                // server culture, unlike amounts, which CsvHelper converts with the current
                // culture.
                return DateTime.ParseExact(csv.GetField<string>(Template.ColumnMap.TransactionDateColNum), Template.Config.DateFormatString, LocaleHelper.InvariantCulture);
            }
            catch (System.Exception ex)
            {
                string msg = string.Format("Failed to determine Transaction Date with Exception {0} - {1}.", ex.GetType().ToString(), ex.Message);
                log.Error(msg, ex);
                throw new CreditCardImportException(msg, ex);
            }
        }
    }
}
