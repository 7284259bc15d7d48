using System;
using System.Globalization;

namespace B1WebClientAPI.DOL.Types
{
    /// <summary>
    /// A time of day as the ERP writes it: read from "HHmm", "HH:mm" or "HH:mm:ss", written as
    /// "HHmm".
    /// </summary>
    [Serializable]
    public class B1Time
    {
        public TimeSpan Value { get; private set; }

        public static B1Time Parse(string value)
        {
            return new B1Time()
            {
                Value = DateTime.ParseExact(value, new[] { "HHmm", "HH:mm", "HH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None).TimeOfDay
            };
        }

        public override string ToString()
        {
            return new DateTime(Value.Ticks).ToString("HHmm", CultureInfo.InvariantCulture);
        }
    }
}
