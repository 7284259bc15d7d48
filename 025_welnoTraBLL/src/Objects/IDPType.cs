namespace welnoTra.BLL.Objects
{
    /// <summary>
    /// The identity provider used for single sign-on. OKTA, the settings' default, and Okta are
    /// one value.
    /// </summary>
    public enum IDPType
    {
        None,
        Okta,
        Office365,
        OKTA = Okta
    }
}
