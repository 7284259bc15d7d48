namespace Portals.Shared.ReportEnabler.objects
{
    /// <summary>
    ///     Report parameter type
    /// </summary>
    public enum ParamType : int
    {
        /// <summary>
        ///     Report parameter from xpath
        /// </summary>
        XPATH = 0,

        /// <summary>
        ///     Report parameter from session (customer session)
        /// </summary>
        SESSION = 1,

        /// <summary>
        ///     Report parameter from url (querystring)
        /// </summary>
        URI = 2,

        /// <summary>
        ///     Report parameter using custom source
        /// </summary>
        CUSTOM = 3
    }
}
