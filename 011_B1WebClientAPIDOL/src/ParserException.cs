using System;

namespace B1WebClientAPI.DOL
{
    /// <summary>
    /// Raised when a reply cannot be read into objects, or the enabler reported an error.
    /// </summary>
    public class ParserException : Exception
    {
        public ParserException(string message) : base(message)
        {
        }

        public ParserException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
