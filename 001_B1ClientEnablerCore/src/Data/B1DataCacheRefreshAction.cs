/*
 * Cache callback that the Enterprise Library cache calls when an entry added by B1DataLoader is
 * removed. Only on expiry does it ask the loader to fetch the URI again and re-add it, passing
 * itself so that the same duration and action carry into the next cycle.
 */
using Microsoft.Practices.EnterpriseLibrary.Caching;

namespace B1ClientEnabler.Core.Data
{
	/// <summary>
	/// This class is to handle refresh of cached data when it expires.
	/// </summary>
	internal class B1DataCacheRefreshAction : ICacheItemRefreshAction
	{
		private int _cacheDurationInSeconds;
		private B1DataLoader _dataLoader;
		private int refreshCount;
		
		public int CacheDurationInSeconds {
			get { return _cacheDurationInSeconds; }
			set { _cacheDurationInSeconds = value; }
		}
		
		public B1DataCacheRefreshAction(B1DataLoader loader, int durationInSeconds)
		{
			_dataLoader = loader;
			_cacheDurationInSeconds = durationInSeconds;
		}
		
		public void Refresh(string removedKey, object expiredValue, CacheItemRemovedReason removalReason)
		{
			if (removalReason == CacheItemRemovedReason.Expired)
			{
				_dataLoader.RefreshB1DataCache(removedKey, this);
			}
			refreshCount++;
		}
	}
}
