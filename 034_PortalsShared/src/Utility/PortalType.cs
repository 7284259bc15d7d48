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
        UNKNOWN=3
    }
}
