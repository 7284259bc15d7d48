/*
 * Payload sent to and received from the state API: an id plus any value to be stored.
 */
namespace welnoTra.BLL.Objects.RestClients.DOL
{
    public class CachedItem : ICachable
    {
        public string UID { get; set; }
        public object Value { get; set;}
    }
}
