/*
 * Status and progress record for one full or partial indexing run. It holds the items attempted
 * and added, the batch size, each failed batch with its range and error, timing, and the source
 * timestamp tied to the run. Both enums are written to JSON by name. HasTooManyFailures compares
 * the failure count with the run's own limit.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;

namespace B1SearchEngine.Core
{
    public enum IndexStatus
    {
        Clean,             //All index attempts succeeded and index files exchanged
        WithErrors,        //Some index attempts succeeded and temp index files exchanged.
        Fail,              //All index attempts after a threshold of failures is reached.
        AlreadyRunning,     //Returned when a refresh index is already in progress
        InProgress          //Indexing task is still waiting for the response back.

    }
    public class IndexResult
    {
        public bool WasAdded { get; set; }
        public string ErrorType { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Setters are internal, so only this assembly fills in the range; SearchIndex records the
        /// batch start i and i + BatchSize.
        /// </summary>
        public int BatchStart { get; internal set; }
        public int BatchEnd { get; internal set; }

    }
    public enum BatchIndexType
    {
        Full,
        Partial
    }

    public class BatchIndexResults
    {
        /// <summary>
        /// Minimal constructor for placeholder and rejected runs. Counts stay 0, and
        /// MaxAcceptableBatchFailures is also 0, so a single failure already counts as too many.
        /// </summary>
        public BatchIndexResults(BatchIndexType type)
        {
            this.BatchType = type;
            this.StartTime = DateTime.Now;
        }
        /// <summary>
        /// StartTime is local time, and durations are measured from it with DateTime.Now.
        /// </summary>
        public BatchIndexResults(BatchIndexType type, int numItems, int batchSize, long b1TimeStamp, int maxNumAcceptableBatchFailures = 5)
        {
            this.BatchType = type;
            this.NumItemsAttempted = numItems;
            this.BatchSize = batchSize;
            this.LastUpdateB1TimeStamp = b1TimeStamp;
            this.StartTime = DateTime.Now;
            this.MaxAcceptableBatchFailures = maxNumAcceptableBatchFailures;
        }
        /// <summary>
        /// Written as the member name, such as "WithErrors", rather than its number; the same
        /// applies to BatchType.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public IndexStatus Status { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public BatchIndexType BatchType { get; set; }
        public int NumItemsAttempted { get; set; }
        public int BatchSize { get; set; }
        public int MaxAcceptableBatchFailures { get; set; }
        public int NumItemsAdded { get; set; }
        public int NumOfBatchFailures { get; set; }
        public DateTime StartTime { get; set; }
        public double DurationInSeconds { get; set; }
        public long LastUpdateB1TimeStamp { get; set; }

        /// <summary>
        /// Starts as an empty list, so failures can be added without a null check unless the setter
        /// assigns null.
        /// </summary>
        private List<IndexResult> _failedIndexResults = new List<IndexResult>();
        public List<IndexResult> FailedIndexResults
        {
            get => _failedIndexResults;
            set => _failedIndexResults = value;
        }

        /// <summary>
        /// The comparison is strict: with the default limit of 5, a run only has too many failures
        /// at the sixth failed batch.
        /// </summary>
        internal bool HasTooManyFailures()
        {
            return this.NumOfBatchFailures > this.MaxAcceptableBatchFailures;
        }
    }
}
