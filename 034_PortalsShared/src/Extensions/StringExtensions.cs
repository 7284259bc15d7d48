using System.Net.Mail;

namespace welnoTra.B1Enabler.Utils.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// True for one plain address ("name@host"), without a display name or a list.
        /// </summary>
        public static bool IsValidEmail(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }
            try
            {
                return new MailAddress(value).Address == value;
            }
            catch (System.FormatException)
            {
                return false;
            }
        }
    }
}
