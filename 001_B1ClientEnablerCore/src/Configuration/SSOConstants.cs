namespace B1ClientEnabler.Core.Configuration
{
    /// <summary>
    /// The single sign-on login page the login and logout controls send the browser to.
    /// </summary>
    public static class SSOConstants
    {
        /// <summary>
        /// An absolute login URL is used as it is; a path is put on the site's own scheme, host
        /// and port.
        /// </summary>
        public static string GetLoginUrl(bool secure, string host, int port, string loginUrl)
        {
            if (loginUrl.Contains("://"))
            {
                return loginUrl;
            }
            return string.Format("{0}://{1}:{2}/{3}", secure ? "https" : "http", host, port, loginUrl.TrimStart('~', '/'));
        }
    }
}
