/*
 * Exception for merge failures that writes a debug log entry naming a stack frame and the message
 * each time it is constructed.
 */
namespace welnoTra.ServerManager.TransactionMerger
{
    using System;
    using System.Diagnostics;
    using System.Reflection;

    using log4net;

    public class TransactionMergerException : Exception
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public TransactionMergerException(string message)
            : base(message)
        {
            log.Debug(string.Format("Exception in {0} message {1}", getMethod(), message));
        }

        public TransactionMergerException(string message, Exception ex)
            : base(message, ex)
        {
            log.Debug(string.Format("Exception in {0} message {1} inner exception", getMethod(), message), ex);
        }

        private string getMethod()
        {
            StackTrace st = new StackTrace();
            // Frame 0 is getMethod itself, so frame 1 is the method that called getMethod.
            return st.GetFrame(1).GetMethod().Name;
        }
    }
}
