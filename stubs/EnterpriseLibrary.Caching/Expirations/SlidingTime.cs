// Stand-in for Enterprise Library Caching's SlidingTime, written from 008's UnitOfWork: the item
// expires when it has not been read for the given time.
namespace Microsoft.Practices.EnterpriseLibrary.Caching.Expirations
{
    using System;

    public class SlidingTime : ICacheItemExpiration
    {
        public SlidingTime(TimeSpan slidingExpiration)
        {
            ItemSlidingExpiration = slidingExpiration;
        }

        internal TimeSpan ItemSlidingExpiration { get; private set; }
    }
}
