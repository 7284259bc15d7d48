/*
 * Declares the header members shared by expense documents such as ExpenseRequest, so code can read
 * owner, status, total and flags without knowing the concrete type.
 */
using System;

namespace B1ExpensePortal.DOL.Interfaces
{
    public interface IExpense
    {

        #region system properties

        DocOwnerDetails OwnerDetails { get; set; }

        string OwnerBP { get; set; }

        //System defs.
        string DocEntry
        { get; set;}

        /// <summary>
        /// Get-only, so each implementer fixes its own name; ExpenseRequest returns
        /// ZEDS_EXPREQUEST.
        /// </summary>
        string UdoName
        {
            get;
        }

        #endregion system properties

        #region business properties

        // Status
        string Status
        { get; set; }

        // Submitted
        DateTime? Submitted
        { get; set; }

        // Claim total
        decimal Total
        { get; set; }

        //Comments
        string EmpComments
        { get; set; }

        //Ready To PO
        string ReadyToPO
        { get; set; }

        //HideFromDashboard
        string HideFromDashboard
        { get; set; }

        #endregion

    }
}
