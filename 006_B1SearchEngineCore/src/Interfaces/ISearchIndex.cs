/*
 * Operations of a search index: a full rebuild and an incremental update from a data service, each
 * reporting BatchIndexResults, plus search, single-item writes and the latest run's results.
 */
using B1SearchEngine.Models;
using System.Collections.Generic;

namespace B1SearchEngine.Core.Interfaces
{
    public interface ISearchIndex<T> where T:new()
    {
        BatchIndexResults BuildIndex(IIndexDataService indexDataService, IndexOptions options);
        BatchIndexResults UpdateIndex(IIndexDataService indexDataService, IndexOptions options);
        IEnumerable<T> Search(string key);
        void UpdateOrInsert(T item);
        BatchIndexResults GetLatestResults();


    }
}
