using System;

namespace B1CustomerPortal.Expenses.Exceptions
{
    /// <summary>
    /// Raised when a carrier answers a rate request with no services.
    /// </summary>
    public class NoRatesReturnedException : Exception
    {
        public NoRatesReturnedException(string message) : base(message)
        {
        }
    }
}
