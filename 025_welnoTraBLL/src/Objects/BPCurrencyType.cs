namespace welnoTra.BLL.Objects
{
    /// <summary>
    /// How a business partner's currency relates to the system currency (see
    /// BaseConfig.GetUserCurrencyType).
    /// </summary>
    public enum BPCurrencyType
    {
        All,
        Local,
        Foreign,
        Base
    }
}
