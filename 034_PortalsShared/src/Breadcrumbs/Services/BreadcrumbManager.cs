using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;

using Newtonsoft.Json;

using Portals.Shared.Breadcrumbs.Services.Interfaces;

namespace Portals.Shared.Breadcrumbs.Services {

    /// <summary>
    /// Serialized shape of one tab's trail, as read from the breadcrumb state override cookie as a
    /// JSON list.
    /// </summary>
    public class BreadcrumbModel {

        public Guid TabId;
        public List<BreadcrumbEntry> Breadcrumbs;
    }

    /// <summary>
    /// Keeps all trails of one instance in a single HttpRuntime cache entry keyed "BREADCRUMB" plus
    /// the instance id, holding a dictionary from tab id to that tab's list. Only Reset creates
    /// that entry; every other method is a no-op until it exists.
    /// </summary>
    internal class BreadcrumbManager : IBreadcrumbStorageManager {

        private readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private const string _breadcrumbCachePrefix = "BREADCRUMB";

        public BreadcrumbManager() {
        }

        /// <summary>
        /// Never returns null: with no cache entry or no list for the tab it returns a fresh empty
        /// list that is not stored, so Add on such a tab appends to a list that is then discarded.
        /// </summary>
        private List<IBreadcrumbEntry> GetBreadcrumbEntries(Guid tabId, Guid instanceId) {

            List<IBreadcrumbEntry> entries = new List<IBreadcrumbEntry>();
            string breadcrumbCacheId = _breadcrumbCachePrefix + instanceId.ToString();
            var entriesCache = (Dictionary<Guid, List<IBreadcrumbEntry>>)HttpRuntime.Cache[breadcrumbCacheId];

            if (entriesCache != null) {
                if (!entriesCache.ContainsKey(tabId)) {
                    //
                    // this code takes care of the situation where the first BCs were done without a tab id (i.e. on controllers which
                    // could be visited regardless of tabId. These breadcrumbs are stored with a placeholder tabId key (Guid.Empty) and
                    // the first time a BC is to be added for a given tabId (such as with the attribute decorated method), we check to see if
                    // there are BCs associated with the Guid.Empty. If some exists, we clone them with the new tabId, update the url query parms
                    // to include the new tabId, save the new entries and return them (to which the new BC will next be added).
                    //
                    if (entriesCache.ContainsKey(Guid.Empty)) {
                        // Crumbs recorded under Guid.Empty are moved to the first real tab that
                        // asks, so only one tab ever inherits them.
                        var existingEntries = entriesCache[Guid.Empty];
                        if (existingEntries != null && existingEntries.Any()) {
                            //
                            // we got some entries so update the tabId in the urls
                            //
                            existingEntries.ForEach(x => x.Url = BreadcrumbHelper.AddTabIdToURL(x.Url, tabId));
                        }
                        //
                        // remove the Guid.Empty entries, add the 'real' tabId entries
                        //
                        entriesCache.Remove(Guid.Empty);
                        // The moved list is the same instance, so the URL rewrite above is kept
                        // without a separate save.
                        entriesCache[tabId] = existingEntries;
                    }
                }

                if (entriesCache.ContainsKey(tabId)) {
                    // The returned list is the cached instance itself, so callers that change it
                    // change the cache even before SetBreadcrumbEntries runs.
                    entries = entriesCache[tabId];
                }
            }

            return entries;
        }

        /// <summary>
        /// Does nothing when the cache entry has expired or was never created, so writes never
        /// start a new trail; Reset must be called first.
        /// </summary>
        private void SetBreadcrumbEntries(Guid tabId, Guid instanceId, List<IBreadcrumbEntry> entries) {

            var breadcrumbCacheId = _breadcrumbCachePrefix + instanceId.ToString();
            var entriesCache = (Dictionary<Guid, List<IBreadcrumbEntry>>)HttpRuntime.Cache[breadcrumbCacheId];

            if (entriesCache != null) {
                entriesCache[tabId] = entries;
                // Reinserting keeps the same one hour sliding expiration that Reset uses.
                HttpRuntime.Cache.Insert(breadcrumbCacheId, entriesCache, null, System.Web.Caching.Cache.NoAbsoluteExpiration, new TimeSpan(1, 0, 0));
            }
        }

        public void Add(Guid tabId, Guid instanceId, IBreadcrumbEntry item) {

            var bcEntries = GetBreadcrumbEntries(tabId, instanceId);

            if (bcEntries != null) {
                bcEntries.Add(item);
                SetBreadcrumbEntries(tabId, instanceId, bcEntries);
            }
        }

        /// <summary>
        /// Out of range indexes, including negative ones, are ignored without error.
        /// </summary>
        public void Update(Guid tabId, Guid instanceId, IBreadcrumbEntry item, int index) {
            var bcEntries = GetBreadcrumbEntries(tabId, instanceId);

            if (bcEntries != null && index >= 0 && index < bcEntries.Count) {
                bcEntries[index] = item;
                SetBreadcrumbEntries(tabId, instanceId, bcEntries);
            }
        }

        /// <summary>
        /// Ignored when the tab has no crumbs.
        /// </summary>
        public void UpdateLast(Guid tabId, Guid instanceId, IBreadcrumbEntry item) {

            var bcEntries = GetBreadcrumbEntries(tabId, instanceId);

            if (bcEntries != null && bcEntries.Count > 0) {
                bcEntries[bcEntries.Count - 1] = item;
                SetBreadcrumbEntries(tabId, instanceId, bcEntries);
            }
        }

        public void Delete(Guid tabId, Guid instanceId, int index) {
            var bcEntries = GetBreadcrumbEntries(tabId, instanceId);

            if (bcEntries != null && index >= 0 && index < bcEntries.Count) {
                bcEntries.RemoveAt(index);
                SetBreadcrumbEntries(tabId, instanceId, bcEntries);
            }
        }

        /// <summary>
        /// Starts a tab's trail with the single base item, creating the instance dictionary when
        /// needed. Entries are inserted with a one hour sliding expiration.
        /// </summary>
        public void Reset(Guid tabId, Guid instanceId, IBreadcrumbEntry baseItem) {

            var breadcrumbCacheId = _breadcrumbCachePrefix + instanceId.ToString();
            var entriesCache = (Dictionary<Guid, List<IBreadcrumbEntry>>)HttpRuntime.Cache[breadcrumbCacheId];

            if (entriesCache == null) {
                entriesCache = new Dictionary<Guid, List<IBreadcrumbEntry>>();
            }

            // For a tab already present the list is cleared in place, so any reference held
            // elsewhere to it sees the reset too.
            if (entriesCache.ContainsKey(tabId)) {
                //
                // clear crumbs and add a new instance of the baseItem
                //
                var bcEntries = GetBreadcrumbEntries(tabId, instanceId);

                if (bcEntries != null) {
                    bcEntries.Clear();
                }
                else {
                    bcEntries = new List<IBreadcrumbEntry>();
                }

                bcEntries.Add(baseItem);

                SetBreadcrumbEntries(tabId, instanceId, bcEntries);
            }
            else {

                //
                // create a new crumb container that can store crumbs for a tab
                //
                var bcEntries = new List<IBreadcrumbEntry>();
                bcEntries.Add(baseItem);

                entriesCache[tabId] = bcEntries;

                // A cache entry that expired was replaced by a new dictionary above, so the other
                // tabs of the instance start empty.
                HttpRuntime.Cache.Insert(_breadcrumbCachePrefix + instanceId.ToString(), entriesCache, null, System.Web.Caching.Cache.NoAbsoluteExpiration, new TimeSpan(1, 0, 0));
            }
        }

        /// <summary>
        /// Keeps entries 0 through index and drops the rest. Example: 5 crumbs and index 1 keep 2.
        /// Index -1 empties the list; an index at or past the last entry changes nothing.
        /// </summary>
        public void SetNewEndpoint(Guid tabId, Guid instanceId, int index) {

            var bcEntries = GetBreadcrumbEntries(tabId, instanceId);

            // After this increment index is the count to keep, which is why the check is Count >=
            // index rather than Count > index.
            index++;

            if (bcEntries != null && bcEntries.Count >= index) {
                bcEntries.RemoveRange(index, bcEntries.Count - index);
                SetBreadcrumbEntries(tabId, instanceId, bcEntries);
            }
        }

        /// <summary>
        /// Returns the live cached list, not a copy.
        /// </summary>
        public IEnumerable<IBreadcrumbEntry> Retrieve(Guid tabId, Guid instanceId) {
            return GetBreadcrumbEntries(tabId, instanceId);
        }

        /// <summary>
        /// A null or empty list is ignored, so this cannot be used to clear a trail.
        /// </summary>
        public void Replace(Guid tabId, Guid instanceId, List<IBreadcrumbEntry> items) {

            if (items != null && items.Any()) {
                SetBreadcrumbEntries(tabId, instanceId, items);
            }
        }
    }
}
