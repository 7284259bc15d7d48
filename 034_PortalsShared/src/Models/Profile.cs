namespace Portals.Shared.Models
{
    /// <summary>
    /// One name/value pair of the user's profile sent to the reporting gateway; the lower-case
    /// names are the JSON names the gateway reads.
    /// </summary>
    public class Profile
    {
        public string key { get; set; }
        public string value { get; set; }
    }
}
