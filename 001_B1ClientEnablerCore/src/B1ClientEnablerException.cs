using System;

namespace B1ClientEnabler.Core
{
    /// <summary>
    /// Raised by the client controls and data loader: a reply the enabler refused, a missing
    /// setting or control, an unsupported request.
    /// </summary>
    public class B1ClientEnablerException : Exception
    {
        public B1ClientEnablerException() { }

        public B1ClientEnablerException(string message) : base(message) { }

        public B1ClientEnablerException(string message, Exception innerException) : base(message, innerException) { }
    }
}
