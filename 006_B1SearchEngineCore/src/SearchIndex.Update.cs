using System;
using System.Collections.Generic;
using System.Linq;
using Lucene.Net.Linq;
using Lucene.Net.Store;
using B1SearchEngine.Core.Interfaces;
using Microsoft.Extensions.Logging;
using IndexOptions = B1SearchEngine.Models.IndexOptions;

namespace B1SearchEngine.Core
{
    public partial class SearchIndex<T>
    {
        /// <summary>
        /// Upserts into the live index the items changed since the last B1 timestamp kept by the
        /// state manager, then moves that timestamp on to the newest item's.
        /// </summary>
        private void DoIndexUpdate(IIndexDataService dataService, IndexOptions options)
        {
            long lastB1TimeStamp = _indexStateManager.GetLastB1UpdateTimeStamp();
            _logger.LogInformation("Updating index with items changed since {0}", lastB1TimeStamp);
            LatestResult.Status = IndexStatus.InProgress;
            LatestResult.LastUpdateB1TimeStamp = lastB1TimeStamp;
            try
            {
                string itemsJson = dataService.GetItemsToUpdate(lastB1TimeStamp);
                var items = (string.IsNullOrEmpty(itemsJson) ? null : LoadItemArrayFromJSON(itemsJson, options))?.ToList() ?? new List<T>();
                LatestResult.NumItemsAttempted = items.Count;
                if (items.Count > 0)
                {
                    using (var dir = FSDirectory.Open(this.CurrentIndexLocation))
                    using (var ldp = new LuceneDataProvider(dir, VERSION))
                    using (var session = ldp.OpenSession<T>(GetMapper()))
                    {
                        items.ForEach(session.Add);
                    }
                    LatestResult.NumItemsAdded = items.Count;
                    LatestResult.LastUpdateB1TimeStamp = Math.Max(lastB1TimeStamp, items.Max(x => x.B1TimeStamp));
                }
                LatestResult.Status = IndexStatus.Clean;
                _indexStateManager.UpdateLastB1UpdateTimeStamp(LatestResult.LastUpdateB1TimeStamp);
            }
            catch (Exception ex)
            {
                _logger.LogError(new EventId(1), ex, "Index update failed: {0}", ex.Message);
                RecordIndexFailure(0, 0, ex);
                LatestResult.Status = IndexStatus.Fail;
            }
        }
    }
}
