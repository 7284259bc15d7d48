namespace B1ClientEnabler.Core.Data
{
    /// <summary>
    /// The login results the client acts on. B1AuthenticationResultData parses the server's
    /// authenticationresult/Reason into it, ignoring case: Success, Fail, Inactive, Locked and
    /// InvalidAccount are members as they stand; the server's other Reason values are the
    /// aliases at the end, each the client result it means.
    /// </summary>
    public enum AuthenticationResultsEnum
    {
        SUCCESS,
        SUCCESSTEMP,
        SUCCESSSSO,
        SUCCESSRESET,
        SUCCESS_NO_SEC_QA,
        FAIL,
        INVALIDACCOUNT,
        INACTIVE,
        LOCKED,
        SUBACCEXPIRED,
        IMPORTED,
        AUTH_FAIL_ALREADY_LOGGED_IN,
        AUTH_FAIL_CPORTAL_LICENSE_INVALID,
        AUTH_FAIL_ERROR,

        SuccessTempPassword = SUCCESSTEMP,
        SuccessDirect = SUCCESSSSO,
        SuccessPwdReset = SUCCESSRESET,
        SuccessPwdExpired = SUCCESSRESET,
        SuccessUpdate = SUCCESS,
        NoPasswordFound = FAIL,
        UserNotFound = FAIL,
        MultipleUsersFound = FAIL,
        InvalidParametersPassed = FAIL,
        InvalidOldPasswordPassed = FAIL,
        InvalidPasswordPassed = FAIL
    }
}
