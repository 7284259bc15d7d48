/*
 * Wraps a list of ExpenseTypeLine items, created empty so callers can add at once, alongside the
 * constant name ZED_expenseTypes.
 */
using B1ExpensePortal.DOL.Constants;
using B1ExpensePortal.DOL.Interfaces;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace B1ExpensePortal.DOL
{
    public class ExpenseTypeLineCollection 
    {
        public const string EXPENSETYPES_APP = "ZED_expenseTypes";

        #region constructors

        public ExpenseTypeLineCollection() {
            Lines = new List<ExpenseTypeLine>();
        }

        #endregion constructors

        public List<ExpenseTypeLine> Lines { get; set; }      

    }
}
