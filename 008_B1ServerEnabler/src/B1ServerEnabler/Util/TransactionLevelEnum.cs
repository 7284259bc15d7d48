/*
 * Two transaction levels, with implicit values Read = 0 and Update = 1.
 */
namespace B1ServerEnabler.Util
{
    public enum TransactionLevelEnum
    {
        Read,
        Update
    }
}
