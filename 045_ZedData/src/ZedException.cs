/*
 * Plain exception type for ZedData, thrown for example by the base FromString.
 */
using System;

namespace ZedData
{
    public class ZedException : System.Exception
    {
        public ZedException() { }

        public ZedException(string message) : base(message) { }

        public ZedException(string message, System.Exception e) : base(message, e) { }
    }
}
