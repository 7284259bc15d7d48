using System;
using System.Globalization;

namespace B1WebClientAPI.DOL.Types
{
    /// <summary>
    /// A date as the ERP writes it: read from "yyyyMMdd" or "yyyy-MM-dd", written as "yyyyMMdd".
    /// </summary>
    [Serializable]
    public class B1Date
    {
        public DateTime Value { get; private set; }

        public static B1Date Parse(string value)
        {
            return new B1Date()
            {
                Value = DateTime.ParseExact(value, new[] { "yyyyMMdd", "yyyy-MM-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None)
            };
        }

        public override string ToString()
        {
            return Value.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
        }
    }
}
