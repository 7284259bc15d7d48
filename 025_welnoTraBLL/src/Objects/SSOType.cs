namespace welnoTra.BLL.Objects
{
    /// <summary>
    /// How the single sign-on token is read.
    /// </summary>
    public enum SSOType
    {
        JWT_RSAKeyValidation,
        SAML
    }
}
