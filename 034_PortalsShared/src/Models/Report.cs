namespace Portals.Shared.Models
{
    /// <summary>
    /// A portal report as the _QPT_REPORTS query lists it; ID is the menu entry that opens it.
    /// </summary>
    public class Report
    {
        public string ID { get; set; }
        public string QueryName { get; set; }
        public string QueryID { get; set; }
        public string DisplayName { get; set; }
        public string DisplayType { get; set; }
        public string DefaultView { get; set; }
        public string CacheDuration { get; set; }
        public string URL { get; set; }
        public string OpenNew { get; set; }
    }
}
