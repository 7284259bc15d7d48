namespace B1ServerEnabler.Utils
{
    /// <summary>
    /// The XML namespaces of the enabler's replies, as the server writes them: the b1Reply
    /// envelope (B1EnablerModule) and the b1Link attributes (QueryRunner, the mappers). Readers on
    /// both sides take them from here.
    /// </summary>
    public static class WireNamespaces
    {
        public const string B1Reply = "http://www.vendor.example/2006/b1Reply";
        public const string B1Link = "http://www.vendor.example/v1.0/b1Link";
    }
}
