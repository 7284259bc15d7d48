/*
 * Reads credit card import data for an employee through queries run on a fresh unit of work, and
 * keeps a lazily loaded list of expense users. The two credit card methods log and swallow
 * failures, returning -1 or an empty list, while reading the user list raises an ExpenseException.
 * All state is static, so the list loaded by the first reader is shared by every later reader
 * until the setter replaces it.
 */
using B1ExpensePortal.DOL;
using B1ExpensePortal.MVC.Models;
using B1WebClientAPI.DAL;
using B1WebClientAPI.DAL.Caching;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;


namespace B1ExpensePortal.BLL {
    public class CreditCardImport
    {
        /// <summary>
        /// Holds the unit of work from the last user list load; the credit card methods start their
        /// own instead.
        /// </summary>
        static IUnitOfWork UOW { get; set; }
        static RequestCacheConfig CacheConfig { get; set; }
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Null means the list is not loaded yet or the last load failed; the getter loads it on
        /// demand.
        /// </summary>
        static List<ExpenseUser> _expenseUsers;

        /// <summary>
        /// Returns the count of lines available to the employee, taken from the first cell of the
        /// first result row, or -1 when there is no row or the query fails. A cell of "3" yields 3,
        /// while a non-numeric cell throws inside the try and also becomes -1.
        /// </summary>
        public static Int32 AvailableToImport(string empId)
        {
            try
            {
                KeyValuePair<string, object>[] parameters = new KeyValuePair<string, object>[]
                {
                new KeyValuePair<string, object>("empid", empId)
            };

                DataSet ds = UnitOfWorkFactory.StartNew().QueryAsDataset("Expense/GetAvailableCreditCardLines.aspx", parameters);

                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 && ds.Tables[0].Rows[0][0].ToString() != null)
                {   
                    return Convert.ToInt32(ds.Tables[0].Rows[0][0].ToString());
                }
                return -1;
            }
            catch (Exception ex)
            {
                log.Error("Failed to retrieve credit line count.", ex);
                return -1;
            }
           
        }

        /// <summary>
        /// Maps every row of the details query to an import line; on failure it logs and returns an
        /// empty list rather than throwing.
        /// </summary>
        public static List<ExpenseClaimCreditCardImportLine> AvailableCreditCardLines(string empId)
        {
            List<ExpenseClaimCreditCardImportLine> lines = new List<ExpenseClaimCreditCardImportLine>();
            try
            {
                KeyValuePair<string, object>[] parameters = new KeyValuePair<string, object>[]
                {
                new KeyValuePair<string, object>("empid", empId)
            };

                DataSet ds = UnitOfWorkFactory.StartNew().QueryAsDataset("Expense/GetAvailableCreditCardLinesDetails.aspx", parameters);
                // A DBNull date or amount is read as null; any missing column throws, and the
                // catch returns the empty list, dropping every row.
                lines = ds.Tables[0].AsEnumerable()
                            .Select(r => new ExpenseClaimCreditCardImportLine
                            {
                                Code = r["Code"].ToString(),
                                Name = r["Name"].ToString(),
                                TransactionDate = r["Transaction Date"] as DateTime?,
                                TransactionId = r["Transaction Id"].ToString(),
                                CreditCardName = r["Credit Card Name"].ToString(),
                                TransactionDetails = r["Transaction Details"].ToString(),
                                TransactionType = r["Transaction Type"].ToString(),
                                Amount = r["Amount"] as decimal?,
                                EmployeeCompanyIssuedCreditCardId = r["Employee CCID"].ToString()
                            }).ToList();
                return lines;
            }
            catch (Exception ex)
            {
                log.Error("Failed to retrieve credit line details.", ex);
                return lines;
            }
        }

        /// <summary>
        /// The first read triggers the load; assigning null makes the next read query again.
        /// </summary>
        public static List<ExpenseUser> GetExpenseUsers
        {
            get
            {
                if (_expenseUsers == null)
                {
                    GetAllExpenseUsers();
                }
                return _expenseUsers;
            }
            set
            {
                _expenseUsers = value;
            }
        }

        private static void GetAllExpenseUsers()
        {
            try
            {
                UOW = UnitOfWorkFactory.StartNew();
                CacheConfig = new RequestCacheConfig() { CacheDurationInSeconds = 60 * 5 };

                // Rechecks for null so an already loaded list is never replaced.
                if (_expenseUsers == null)
                {
                    _expenseUsers = new List<ExpenseUser>();
                    // Runs the user query with no parameters and maps each row, turning a DBNull
                    // code or name into an empty string.
                    _expenseUsers = UOW.QueryAsDataset("Expense/ExpenseUsers.aspx", new KeyValuePair<string, object>[0])
                                .Tables[0].AsEnumerable()
                                .Select(r => new ExpenseUser
                                {
                                    Code = Convert.IsDBNull(r["Code"])? "" : r["Code"].ToString(),
                                    Name = Convert.IsDBNull(r["Name"]) ? "" : r["Name"].ToString(),
                                }).ToList();
                    
                }

            }
            catch (Exception ex)
            {
                log.Error("Failed to load expense users.");
                // Drops the empty list assigned before the query, so the next read retries the
                // load instead of returning no users.
                _expenseUsers = null;
                // Wraps the cause as ExpenseUserListException, so the getter throws this to its
                // caller.
                throw new ExpenseException("Failed to load/fetch expense users.", ex, ExpenseException.ExceptionType.ExpenseUserListException);
            }

        }
    }
}
