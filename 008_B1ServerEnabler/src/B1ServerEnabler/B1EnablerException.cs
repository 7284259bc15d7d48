/*
 * Exception type for the enabler, with constructors taking nothing, a message, or a message plus
 * inner exception, each forwarded to Exception.
 */
using System;

namespace B1ServerEnabler
{
    public class B1EnablerException: Exception
    {
        public B1EnablerException(): base()
        {
        }

        public B1EnablerException(String message, Exception innerException)
            : base(message, innerException)
        {
        }

        public B1EnablerException(String message)
            : base(message)
        { 
        }
    }
}
