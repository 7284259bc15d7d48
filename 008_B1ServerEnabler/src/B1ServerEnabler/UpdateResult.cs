/*
 * Carries whether an update succeeded, plus its result text, back to the caller.
 */
namespace B1ServerEnabler
{
    public class UpdateResult
    {
        public bool WasUpdateSuccessful
        {
            get;
            set;
        }

        public string Result
        {
            get;
            set;
        }
    }
}
