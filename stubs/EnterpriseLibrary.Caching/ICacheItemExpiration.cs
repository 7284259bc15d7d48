// Stand-in for Enterprise Library Caching's ICacheItemExpiration, written from its callers (001,
// 008): an expiration given to CacheManager.Add (AbsoluteTime, SlidingTime).
namespace Microsoft.Practices.EnterpriseLibrary.Caching
{
    public interface ICacheItemExpiration
    {
    }
}
