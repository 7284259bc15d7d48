// Stand-in for Enterprise Library Caching's CacheItemPriority, written from its callers (001,
// 008): how readily an item may be dropped when memory runs short.
namespace Microsoft.Practices.EnterpriseLibrary.Caching
{
    public enum CacheItemPriority
    {
        None,
        Low,
        Normal,
        High,
        NotRemovable
    }
}
