/*
 * Exception thrown when a hardware key cannot be built from input.
 */
using System;

namespace welnoTra.LicenseAPI
{
    public class HardwareKeyException: Exception
    {
        public HardwareKeyException(string message) : base(message) { }
    }
}
