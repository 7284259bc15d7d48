namespace welnoTra.BLL.Objects.RestClients.DOL
{
    /// <summary>
    /// An item the state service keeps (see CachedItem).
    /// </summary>
    public interface ICachable
    {
    }
}
