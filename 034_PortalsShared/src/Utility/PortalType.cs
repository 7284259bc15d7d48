namespace Portals.Shared.Utility
{
    /// <summary>
    /// Numbered from zero in the same order as PortalMenuType, with UNKNOWN last.
    /// </summary>
    public enum PortalType
    {
        EMPLOYEE=0,
        CUSTOMER=1,
        VENDOR=2,
        /// <summary>
        /// The employee (query) portal under the name the e-mail code uses for it.
        /// </summary>
        HOME=EMPLOYEE,
        UNKNOWN=3
    }
}
