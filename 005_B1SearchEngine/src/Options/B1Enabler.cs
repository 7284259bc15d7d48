namespace B1SearchEngine.Options
{
    /// <summary>
    /// Where the B1 Server Enabler that serves the items to index runs, and the login it takes
    /// (section "B1Enabler" of appsettings.json).
    /// </summary>
    public class B1Enabler
    {
        public string Host { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
