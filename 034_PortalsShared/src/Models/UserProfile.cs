using System.Collections.Generic;

namespace Portals.Shared.Models
{
    /// <summary>
    /// The user profile the embedded report viewer encrypts and posts to the reporting gateway;
    /// the lower-case names are the JSON names the gateway reads.
    /// </summary>
    public class UserProfile
    {
        public string client_id { get; set; }
        public string user_name { get; set; }
        public string email { get; set; }
        public string requested_url { get; set; }
        public string timestamp { get; set; }
        public List<Profile> profile { get; set; }
    }
}
