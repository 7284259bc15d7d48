namespace B1ServerEnabler.Config
{
    /// <summary>
    /// The enabler's own address and the Basic credentials it accepts and sends.
    /// </summary>
    public class HttpHostSettings
    {
        public string Host { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
