/*
 * Declares two exception types, each passing its message straight to the v33Exception base
 * constructor.
 */
#region using


#endregion

namespace melreTro
{
    public class NoRegisteredFormsException : v33Exception
    {

        public NoRegisteredFormsException(string message) : base(message) {}

    }

    public class MissingConfigurationException : v33Exception
    {

        public MissingConfigurationException(string message) : base(message) {}

    }

}
