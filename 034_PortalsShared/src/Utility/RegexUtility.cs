using System.Text.RegularExpressions;

namespace Portals.Shared.Utility
{
    public class RegexUtility
    {
        /// <summary>
        /// True when the link is absolute over http or https.
        /// </summary>
        public static bool CheckForHttp(string url)
        {
            return !string.IsNullOrEmpty(url) && Regex.IsMatch(url, "^https?://", RegexOptions.IgnoreCase);
        }
    }
}
