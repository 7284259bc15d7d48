/*
 * Base exception for this library's own errors, carrying only a message.
 */
using System;

namespace melreTro
{
    public class v33Exception : Exception
    {
        public v33Exception(string message) : base(message) { }
    }
}
