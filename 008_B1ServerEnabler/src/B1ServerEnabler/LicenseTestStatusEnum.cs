namespace B1ServerEnabler
{
    /// <summary>
    /// The state of the enabler's licence check (B1EnablerModule).
    /// </summary>
    public enum LicenseTestStatusEnum
    {
        NOTCHECKED,
        LICENSED,
        DEMO,
        NOT_LICENSED
    }
}
