/*
 * Kinds of source document for expense requests and forms, given explicit values 1 to 8, so
 * reordering members keeps their numbers.
 */
namespace B1ExpensePortal.DOL
{
    public enum SourceDocType
    {
        NewExpenseRequest=1,
        ApproveRequests=2,
        ApprovedRequests=3,
        NewExpenseForm=4,
        ApproveForms=5,
        Default=6,
        ExpenseForms=7,
        ApprovedForms=8
    }
}
