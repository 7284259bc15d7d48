/*
 * Exception that carries a BatchIndexResults along with its message, so a catcher can inspect the
 * indexing outcome.
 */
using System;

namespace B1SearchEngine.Core
{
    public class BatchIndexException : Exception
    {
        public BatchIndexResults IndexResults { get; set; }
        public BatchIndexException(string message, BatchIndexResults results) : base(message)
        {
            this.IndexResults = results;
        }
    }
}
