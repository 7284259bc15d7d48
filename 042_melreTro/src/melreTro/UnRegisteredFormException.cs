/*
 * A v33Exception subtype that adds nothing beyond its message.
 */
namespace melreTro
{
    public class UnRegisteredFormException : v33Exception
    {
        public UnRegisteredFormException(string message) : base(message) { }
    }
}
