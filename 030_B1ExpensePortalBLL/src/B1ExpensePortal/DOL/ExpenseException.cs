/*
 * Carries an ExceptionType tag alongside the message and the wrapped cause, so callers can tell
 * which expense lookup or GL step failed without parsing the message text.
 */
using System;

namespace B1ExpensePortal.DOL
{
    public class ExpenseException : ApplicationException
    {
        public enum ExceptionType
        {
            ExpenseTypeListException,
            ExpenseApproverListException,
            ExpenseCategoryListException,
            ExpenseProjectListException,
            ExpenseSegmentListException,
            FailedToRetrieveValidAccounts,
            GlAccountDeterminationNotInitialized,
            FailedToAllocateGL,
            ExpenseUserListException,
            MappingTemplateException
        }

        /// <summary>
        /// Settable after construction, so a handler can retag the exception.
        /// </summary>
        public ExceptionType Type { get; set; }

        public ExpenseException(string message, Exception innerException, ExceptionType type)
            : base(message, innerException)
        {
            Type = type;
        }

    }
}
