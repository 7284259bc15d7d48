using System;

namespace B1WebClientAPI.DOL.Types
{
    /// <summary>
    /// Wraps a bool so it round-trips through the ERP's "psYES"/"psNO" text, as B1TBoolean does
    /// for "tYES"/"tNO".
    /// </summary>
    [Serializable]
    public class B1PSBoolean
    {
        public bool Value { get; private set; }

        /// <summary>
        /// Matching ignores case; null throws ArgumentNullException and any other text throws
        /// FormatException.
        /// </summary>
        public static B1PSBoolean Parse(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException();
            }
            if (value.ToLower() == "psyes")
            {
                return new B1PSBoolean() { Value = true };
            }
            if (value.ToLower() == "psno")
            {
                return new B1PSBoolean() { Value = false };
            }
            throw new FormatException();
        }

        public override string ToString()
        {
            return Value ? "psYES" : "psNO";
        }
    }
}
