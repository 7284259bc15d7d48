namespace B1ClientEnabler.Core
{
    /// <summary>
    /// Raised when the data security test between the user's profile and the data fails.
    /// </summary>
    public class B1ClientEnablerSecurityException : B1ClientEnablerException
    {
        public B1ClientEnablerSecurityException(string message) : base(message) { }
    }
}
