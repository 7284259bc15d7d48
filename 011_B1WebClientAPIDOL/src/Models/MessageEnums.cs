namespace B1WebClientAPI.Models.Common
{
    /// <summary>
    /// Message field values as the DI API's message service names them; message replies are read
    /// into these by name.
    /// </summary>
    public enum B1MessagePriority
    {
        pr_Low,
        pr_Normal,
        pr_High
    }

    public enum B1Boolean
    {
        tNO,
        tYES
    }

    public enum B1UserType
    {
        rt_InternalUser,
        rt_ContactPerson,
        rt_RandomUser
    }
}
