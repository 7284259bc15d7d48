/*
 * Lucene-backed search index for items of type T, stored in folders under the configured base path
 * plus T's name. A full rebuild fetches JSON batches from a data service into the offline
 * subdirectory. Unless too many batches fail, it then asks the state manager to activate that copy
 * and saves the source timestamp. Searches and single-item writes go to the current subdirectory.
 * BuildIndex and UpdateIndex share one non-blocking lock: a call made while a run holds it gets an
 * AlreadyRunning result, and the shared LatestResult is replaced only by the call holding the
 * lock. Every session uses a mapper whose per-field analyzers come from the config service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using System.Text.RegularExpressions;
using Lucene.Net.Linq;
using Lucene.Net.Store;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Core;
using Lucene.Net.Analysis.Miscellaneous;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Search;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using B1SearchEngine.Models;
using B1SearchEngine.Core.Interfaces;
using Lucene.Net.Analysis.Standard;
using Version = Lucene.Net.Util.LuceneVersion;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using B1SearchEngine.Models.Interfaces;
using Newtonsoft.Json.Linq;
using B1SearchEngine.Core.DocumentMappings;
using IndexOptions = B1SearchEngine.Models.IndexOptions;

namespace B1SearchEngine.Core
{
    public partial class SearchIndex<T> : Interfaces.ISearchIndex<T> where T : IDynamicIndexable, new()
    {
        private string _baseItemIndexLocation;
        private readonly Version VERSION = Version.LUCENE_30;
        /// <summary>
        /// Default field for parsed queries, and the only field whose plain letter terms get a
        /// prefix wildcard in RunQueryOnProvider.
        /// </summary>
        private readonly string SEARCH_TEXT_FIELD = "SearchText";
        /// <summary>
        /// Placeholder that the constructor replaces with the mapper's configured analyzer; the
        /// query parser uses it.
        /// </summary>
        private Analyzer _analyzer = new PerFieldAnalyzerWrapper(new WhitespaceAnalyzer(Version.LUCENE_30));
        private readonly IIndexConfigService _configService;
        private readonly IIndexStateManager _indexStateManager;
        /// <summary>
        /// Only ever taken with Monitor.TryEnter, so a caller never waits for a running build or
        /// update.
        /// </summary>
        object _indexingLock = new object();
        readonly ILogger<SearchIndex<T>> _logger;
        /// <summary>
        /// Result of the latest run that held the lock; GetLatestResults returns it, and rejected
        /// calls leave it untouched.
        /// </summary>
        private BatchIndexResults _latestResult;
        private BatchIndexResults LatestResult
        {
            get => _latestResult;
            set => _latestResult = value;
        }
        /// <summary>
        /// Resolved on every access, so once ActivateOfflineIndex runs, later reads and writes open
        /// whatever subdirectory the state manager now reports.
        /// </summary>
        private string CurrentIndexLocation
        {
            get
            {
                string subLocation = _indexStateManager.GetCurrentIndexSubdir();
                return Path.Combine(_baseItemIndexLocation, subLocation);
            }
        }
        private string OfflineIndexLocation
        {
            get
            {
                string subLocation = _indexStateManager.GetOfflineIndexSubdir();
                return Path.Combine(_baseItemIndexLocation, subLocation);
            }
        }
        /// <summary>
        /// Any error while reading config or building the mapper is logged and rethrown, so no
        /// half-built instance is returned.
        /// </summary>
        public SearchIndex(IIndexConfigService configService, IIndexStateManager indexStateManager, ILogger<SearchIndex<T>> logger)
        {
            this._configService = configService;
            this._indexStateManager = indexStateManager;
            this._logger = logger;
            _logger.LogInformation(".. Initializing SearchIndex");
            try
            {
                // The type name is appended as a string, not with Path.Combine: a base path ending
                // in a separator gives a folder per type, while one without a separator extends
                // the last folder's name.
                this._baseItemIndexLocation = this._configService.GetConfig().IndexFilesBasePath + typeof(T).ToString();
                _logger.LogDebug("... Base Item Index Location = {0}", this._baseItemIndexLocation);
                // The mapper is built here only to take its analyzer, with the per-field
                // analyzers, for query parsing.
                var mapper = GetMapper();
                _analyzer = mapper.Analyzer;
                // Gives GetLatestResults a value before any run; its Status is the enum default,
                // Clean.
                LatestResult = new BatchIndexResults(BatchIndexType.Full);
                _logger.LogInformation($"... Completed initialization of SearchIndex");
            }
            catch (Exception ex)
            {
                _logger.LogError(new EventId(1), exception: ex, message: "Failed to initialize SearchIndex with exception {0} - {1}", args: new object[] { ex.GetType().ToString(), ex.Message });
                throw;
            }
        }
        /// <summary>
        /// Lucene will delete all documents in the index and replace them.
        /// </summary>
        public BatchIndexResults BuildIndex(IIndexDataService dataService, IndexOptions options)
        {
            _logger.LogDebug("Attempting to retrieve Item Count");
            // Counts are fetched before the lock is tried, so a rejected call still queries the
            // data service.
            IndexItemCounts counts = dataService.GetNumberOfItems();
            _logger.LogDebug("Preparing to build index with {0} items",counts?.NumOfItemsToIndex??0);
            _logger.LogDebug("Attempting to get code lock");
            // TryEnter returns false at once when another build or update holds the lock; that
            // caller gets a new AlreadyRunning result instead.
            if(System.Threading.Monitor.TryEnter(_indexingLock))
            {
                _logger.LogDebug("Code lock obtained");
                try
                {
                    DoRebuild(dataService, options, counts);
                }
                finally
                {
                    // Released in finally, so an exception from DoRebuild still frees the lock;
                    // the exception itself then reaches the caller.
                    System.Threading.Monitor.Exit(_indexingLock);
                    _logger.LogDebug("Code lock released");
                }
            }
            else
            {
                // A separate result object is returned, so the build that is still running keeps
                // its own status.
                var rejectedResult = new BatchIndexResults(BatchIndexType.Full);
                rejectedResult.Status = IndexStatus.AlreadyRunning;
                _logger.LogDebug("Code lock not obtained as lock was not available");
                rejectedResult.DurationInSeconds = (DateTime.Now - rejectedResult.StartTime).TotalSeconds;
                return rejectedResult;
            }
            // Measured from the StartTime of the result that DoRebuild created.
            LatestResult.DurationInSeconds = (DateTime.Now - LatestResult.StartTime).TotalSeconds;
            return LatestResult;
        }

        /// <summary>
        /// Rebuilds the offline copy from scratch and activates it only if the run is still
        /// InProgress at the end.
        /// </summary>
        private void DoRebuild(IIndexDataService dataService, IndexOptions options, IndexItemCounts counts)
        {
            _logger.LogInformation("Starting re-index");
            // The failure limit is fixed at 5 here. The timestamp saved on success is the newest
            // modification among the counted items.
            LatestResult = new BatchIndexResults(BatchIndexType.Full,counts.NumOfItemsToIndex, options.ReindexBatchSize, counts.MaxItemModifiedB1TimeStamp, 5);
            LatestResult.Status = IndexStatus.InProgress;
            // Writes go to the offline directory, so Search keeps reading the current one during
            // the rebuild.
            using (var dir = FSDirectory.Open(this.OfflineIndexLocation))
            {
                // A directory with no index yet gets an empty committed one before the provider
                // opens it.
                if (!DirectoryReader.IndexExists(dir))
                {
                    this.InitializeIndexFile(dir);
                }
                using (var ldp = new LuceneDataProvider(dir, VERSION))
                {
                    var mapper = GetMapper();
                    using (var session = ldp.OpenSession<T>(mapper))
                    {
                        _logger.LogDebug("Starting delete of the current index");
                        // The delete runs in its own session and is committed when that session is
                        // disposed, before any batch is added.
                        session.DeleteAll();
                        _logger.LogDebug("Current index deleted");
                    }
                    _logger.LogInformation("Indexing {0} records.", LatestResult.NumItemsAttempted);
                    // The loop steps by BatchSize, and the range ends i + BatchSize are sent as
                    // given. With MinEntryNum 1, MaxEntryNum 450 and BatchSize 200, the requests
                    // are (1, 201), (201, 401) and (401, 601).
                    for (int i = counts.MinEntryNum; i <= counts.MaxEntryNum; i = i + LatestResult.BatchSize)
                    {
                        // A batch size of 0 becomes 200 before the first request, which also keeps
                        // the loop increment from being zero.
                        LatestResult.BatchSize = LatestResult.BatchSize == 0 ? 200 : LatestResult.BatchSize;
                        int iBatchEnd = i + LatestResult.BatchSize;

                        _logger.LogInformation("Indexing records {0} to {1}.", i, iBatchEnd);
                        string itemsJson = dataService.GetItemsBetween(i, iBatchEnd);
                        _logger.LogDebug("Retrieved objectgraph from server");
                        // An empty or null response is skipped and does not count as a failure.
                        if (!string.IsNullOrEmpty(itemsJson))
                        {
                            try
                            {
                                // An error while parsing or adding a batch is recorded as one
                                // failure for the whole range, and the loop continues with the
                                // next range.
                                var batchItems = LoadItemArrayFromJSON(itemsJson, options);
                                using (var session = ldp.OpenSession<T>(mapper))
                                {
                                    _logger.LogDebug("Adding {0} items to an indexing session.", batchItems.Count());
                                    foreach (var item in batchItems)
                                    {
                                        session.Add(item);
                                    }
                                    _logger.LogDebug("Committing session to index");
                                }
                                // Counted only after the session is disposed, so a batch that
                                // throws while committing adds nothing here.
                                LatestResult.NumItemsAdded += batchItems.Count();
                                LatestResult.DurationInSeconds = (DateTime.Now - LatestResult.StartTime).TotalSeconds;
                            }
                            catch (Exception ex)
                            {
                                this.RecordIndexFailure(i, iBatchEnd, ex);
                            }
                            // Checked after each non-empty batch. Fail is never reset, so it
                            // blocks the activation below.
                            if (LatestResult.HasTooManyFailures())
                            {
                                LatestResult.Status = IndexStatus.Fail;
                                LatestResult.DurationInSeconds = (DateTime.Now - LatestResult.StartTime).TotalSeconds;
                            }
                        }
                    }
                }
            }
            // Clean means zero failed batches. WithErrors means 1 up to the limit, which is 1 to 5
            // with the value set above.
            if (LatestResult.Status == IndexStatus.InProgress)
            {
                //we did not fail too many times to assummed the build was successful.
                LatestResult.Status = LatestResult.NumOfBatchFailures == 0 ? IndexStatus.Clean : IndexStatus.WithErrors;
                _indexStateManager.ActivateOfflineIndex();
                // Runs only when the build was activated.
                _indexStateManager.UpdateLastB1UpdateTimeStamp(LatestResult.LastUpdateB1TimeStamp);
            }
        }
        /// <summary>
        /// OpenMode.CREATE writes a new, empty index, and the commit puts it on disk.
        /// </summary>
        private void InitializeIndexFile(Lucene.Net.Store.Directory dir)
        {
            var mapper = GetMapper();
            using (var writer = new IndexWriter(dir, new IndexWriterConfig(VERSION, mapper.Analyzer) { OpenMode = OpenMode.CREATE }))
            {
                writer.Commit();
            }
        }

        /// <summary>
        /// Accepts either a JSON array of items or a single object and deserializes them through
        /// DynamicIndexItemConverter with the given options. Any other token kind returns null, so
        /// the caller's Count() throws and that batch is recorded as a failure.
        /// </summary>
        private static IEnumerable<T> LoadItemArrayFromJSON(string itemsJson, IndexOptions options)
        {
            var serializer = new JsonSerializer();
            serializer.Converters.Add(new DynamicIndexItemConverter(options));
            JToken parsedToken = JToken.Parse(itemsJson);

            IEnumerable<T> returnValue = null;
            if (parsedToken is JArray)
            {
                returnValue = parsedToken.ToObject<IEnumerable<T>>(serializer);
            }
            else if (parsedToken is JObject)
            {
                var tResult = parsedToken.ToObject<T>(serializer);
                returnValue = new T[] { tResult };
            }
            return returnValue;
        }
        /// <summary>
        /// Builds a mapper with the analyzers configured per field.
        /// </summary>
        private DynamicIndexItemMapper<T> GetMapper()
        {
            _logger.LogInformation("... Initializing GetMapper");
            DynamicIndexItemMapper<T> mapper = new DynamicIndexItemMapper<T>(this.VERSION);

            var analyzerMap = _configService.GetAnalyzerMap();

            if (analyzerMap != null)
                _logger.LogInformation(".... Loading {x} analyzers", analyzerMap.Count);
            else
                _logger.LogInformation(".... No configured analyzers were found!");

            // Skipped when the map is null, the case logged above.
            if (analyzerMap != null)
            {
                foreach (var analyzer in analyzerMap)
                {
                    _logger.LogInformation(".... Adding analyzer = {0}", analyzer.Key);
                    // Registers the analyzer for each configured field name; fields not in the map
                    // keep the mapper's own analyzer.
                    mapper.Analyzer.AddAnalyzer(analyzer.Key, analyzer.Value);
                }
            }
            return mapper;

        }
        /// <summary>
        /// Stores the failed range and the exception's type and message in LatestResult, and raises
        /// the count that HasTooManyFailures checks.
        /// </summary>
        private void RecordIndexFailure(int startNum, int stopNum, Exception ex)
        {
            IndexResult result = new IndexResult
            {
                BatchStart = startNum,
                BatchEnd = stopNum,
                ErrorType = ex.GetType().ToString(),
                ErrorMessage = ex.Message,
                WasAdded = false
            };
            this.LatestResult.FailedIndexResults.Add(result);
            this.LatestResult.NumOfBatchFailures++;
        }
        public BatchIndexResults UpdateIndex(IIndexDataService dataService, IndexOptions options)
        {
            // Replaced only once the lock is held, so a rejected call leaves the running
            // task's result alone.
            if (System.Threading.Monitor.TryEnter(_indexingLock))
            {
                try
                {
                    // Created with the minimal constructor, so counts and
                    // MaxAcceptableBatchFailures start at 0.
                    LatestResult = new BatchIndexResults(BatchIndexType.Partial);
                    this.DoIndexUpdate(dataService, options);
                }
                finally
                {
                    // Released in finally, so an exception from DoIndexUpdate still frees the lock
                    // and then reaches the caller.
                    System.Threading.Monitor.Exit(_indexingLock);
                }
            }
            else
            {
                var rejectedResult = new BatchIndexResults(BatchIndexType.Partial);
                rejectedResult.Status = IndexStatus.AlreadyRunning;
                rejectedResult.DurationInSeconds = (DateTime.Now - rejectedResult.StartTime).TotalSeconds;
                return rejectedResult;
            }
            LatestResult.DurationInSeconds = (DateTime.Now - LatestResult.StartTime).TotalSeconds;
            return LatestResult;
        }
        /// <summary>
        /// Performs a "startswith" query on each term of the query string.
        /// </summary>
        public IEnumerable<T> Search(string query)
        {
            // Opens the current subdirectory read-only on each call.
            using (var dir = FSDirectory.Open(this.CurrentIndexLocation))
            {
                using (var lds = new ReadOnlyLuceneDataProvider(dir, VERSION))
                {
                    // Results are materialized with ToList before returning, so nothing is read
                    // after the provider and directory are disposed.
                    return this.RunQueryOnProvider(query, lds);
                }
            }
        }

        /// <summary>
        /// Parses the query once, adds a trailing * to each letters-only SearchText term, then
        /// parses again. For "pump red", the first parse prints "SearchText:pump SearchText:red",
        /// which becomes "SearchText:pump* SearchText:red*", so both terms become prefix queries.
        /// Terms containing digits, or terms in other fields, stay exact.
        /// </summary>
        private IEnumerable<T> RunQueryOnProvider(string query, LuceneDataProvider provider)
        {
            QueryParser parser = new QueryParser(VERSION, SEARCH_TEXT_FIELD, _analyzer);

            // Keeps the case of prefix terms, which the parser would otherwise lower-case.
            parser.LowercaseExpandedTerms = false;
            var preParsedQuery = parser.Parse(query).ToString();

            Regex termRegex = new Regex($"{SEARCH_TEXT_FIELD}:([a-zA-Z\b]+)(?![\\w])");
            termRegex.Matches(preParsedQuery).Cast<Match>().ToList().ForEach(x =>
            {
                preParsedQuery = preParsedQuery.Replace(x.ToString(), string.Format(x.ToString() + "*"));
            });

            Query parsedQuery = parser.Parse(preParsedQuery);
            // Distinct removes duplicates by T's equality, which is reference equality unless T
            // overrides it.
            return provider.AsQueryable<T>().Where(parsedQuery).ToList().Distinct();
        }
        /// <summary>
        /// Writes into the live index through a mapper session that commits when disposed; later
        /// Search calls open the directory anew and see the change.
        /// </summary>
        public void UpdateOrInsert(T item)
        {

            using (var dir = FSDirectory.Open(this.CurrentIndexLocation))
            {
                using (var lds = new LuceneDataProvider(dir, VERSION))
                {
                    var mapper = this.GetMapper();
                    using (var session = lds.OpenSession<T>(mapper))
                    {
                        session.Add(item);
                    }

                }
            }
        }
        /// <summary>
        /// Same steps as UpdateOrInsert; this method is not part of ISearchIndex.
        /// </summary>
        public void Insert(T item)
        {

            using (var dir = FSDirectory.Open(CurrentIndexLocation))
            {
                using (var lds = new LuceneDataProvider(dir, VERSION))
                {
                    // Opened with the configured mapper, so the per-field analyzers are
                    // applied here.
                    var mapper = this.GetMapper();
                    using (var session = lds.OpenSession<T>(mapper))
                    {
                        session.Add(item);
                    }

                }
            }
        }

        /// <summary>
        /// Returns the field without taking _indexingLock, so during a rebuild it shows InProgress
        /// with the counts so far.
        /// </summary>
        public BatchIndexResults GetLatestResults()
        {
            return _latestResult;
        }
    }
}
