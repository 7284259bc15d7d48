namespace B1ServerEnabler
{
    /// <summary>
    /// The Reason of a web user authentication or password change (B1WebUserManager).
    /// </summary>
    public enum AuthenticationResultsEnum
    {
        Success,
        SuccessTempPassword,
        SuccessDirect,
        SuccessPwdExpired,
        SuccessPwdReset,
        SuccessUpdate,
        Fail,
        Inactive,
        Locked,
        InvalidAccount,
        NoPasswordFound,
        UserNotFound,
        MultipleUsersFound,
        InvalidParametersPassed,
        InvalidOldPasswordPassed,
        InvalidPasswordPassed
    }
}
