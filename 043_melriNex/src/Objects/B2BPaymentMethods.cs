using System;
using System.ComponentModel;

namespace melriNex.Objects
{
    /// <summary>
    /// How B2B orders are paid. The member name is the value saved with the gateway; Api takes
    /// payments through the B1 iPayment module.
    /// </summary>
    public enum B2BPaymentMethods
    {
        Manual,
        [Description("Boyum B1 iPayment")]
        Api
    }

    public static class EnumDescriptionExtensions
    {
        /// <summary>
        /// The member's Description attribute text, or its name when it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute == null ? value.ToString() : attribute.Description;
        }
    }
}
