namespace B1SearchEngine.Options
{
    /// <summary>
    /// How often IndexManager updates the index, and whether it rebuilds it at start (section
    /// "IndexRefresh" of appsettings.json).
    /// </summary>
    public class IndexRefresh
    {
        public double IntervalInMinutes { get; set; }
        public bool RebuildOnStart { get; set; }
    }
}
