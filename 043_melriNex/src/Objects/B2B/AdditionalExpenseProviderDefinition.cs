/*
 * Holds connection credentials and settings for one additional expense provider, chosen by the
 * ProviderType string, with a string-to-string dictionary for any further named settings.
 */
using System.Collections.Generic;
using melriNex.Objects.B2B;

namespace melriNex.Objects.B2B
{
    public class AdditionalExpenseProviderDefinition
    {
        public string AccountNumber { get; set; }
        public string UserId { get; set; }
        public string Password { get; set; }
        public string DeveloperKey { get; set; }
        public string MeterNumber { get; set; }
        public string AccessKey { get; set; }
        public string Server { get; set; }
        public string ProviderType { get; set; }

        public AdditionalExpenseProviderAdditionalProperties AdditionalProperties { get; set; }
    }
    /// <summary>
    /// Adds no members of its own and only gives the key-value dictionary a named type.
    /// </summary>
    public class AdditionalExpenseProviderAdditionalProperties : Dictionary<string,string>
    {
    }

}
