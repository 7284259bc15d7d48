/*
 * Defines an exception type whose constructors pass an optional message and inner cause straight
 * to Exception.
 */
using System;

namespace B1ClientEnabler.Core.Data
{
    public class UDTParsingException : Exception
    {
        public UDTParsingException() { }

        public UDTParsingException(string message) : base(message) { }

        public UDTParsingException(string message, Exception innerException) : base(message, innerException) { }
    }
}
