// Stand-in for Enterprise Library Caching's AbsoluteTime, written from 001's B1DataLoader: the
// item expires once the given time from now has passed.
namespace Microsoft.Practices.EnterpriseLibrary.Caching.Expirations
{
    using System;

    public class AbsoluteTime : ICacheItemExpiration
    {
        public AbsoluteTime(TimeSpan timeFromNow)
        {
            AbsoluteExpirationTime = DateTimeOffset.Now + timeFromNow;
        }

        internal DateTimeOffset AbsoluteExpirationTime { get; private set; }
    }
}
