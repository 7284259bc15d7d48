/*
 * Coordinates full rebuilds and incremental updates of the search index. Each run reads the
 * current IndexOptions and pulls its data through the data service. Start can first run a rebuild,
 * then arms a one-shot timer. Each timer callback runs an update and then re-arms the timer, so
 * scheduled updates never overlap and the interval is counted from the end of the previous run.
 * Stop disarms the timer. The interval is configured in minutes and converted to milliseconds
 * once, in the constructor.
 */
using B1SearchEngine.Core;
using B1SearchEngine.Core.Interfaces;
using B1SearchEngine.Models;
using B1SearchEngine.Options;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Threading;

namespace B1SearchEngine.Controllers
{
    public class IndexManager : IIndexManager
    {
        private readonly ISearchIndex<DynamicIndexItem> _index;
        private readonly IIndexDataService _indexDataService;
        private readonly IIndexConfigService _indexConfigService;
        private readonly IndexRefresh _indexRefreshOptions;

        private Timer _timer;
        private int _interval;

        private ILogger<IndexManager> _logger;
        private bool _isRunning = false;

        public IndexManager(
            ISearchIndex<DynamicIndexItem> index, 
            IIndexDataService indexDataService, 
            IIndexConfigService indexConfigService, 
            IOptions<IndexRefresh> indexRefreshOptions, 
            ILogger<IndexManager> logger)
        {
            _logger = logger;
            _logger.LogInformation(".. Initializing IndexManager");

            _index = index;
            _indexDataService = indexDataService;
            _indexConfigService = indexConfigService;
            
            try
            {
                if (indexRefreshOptions != null)
                {
                    _logger.LogInformation("... Loading Index Refresh options");
                }
                else
                {
                    _logger.LogError("... IndexRefreshOptions not found!");
                }
                _indexRefreshOptions = indexRefreshOptions.Value;
                // Converts minutes to milliseconds for Timer: 5 gives 5 × 1000 × 60 = 300000, and
                // 0.5 gives 30000. The int cast drops any fraction of a millisecond.
                _interval = (int)(_indexRefreshOptions.IntervalInMinutes * 1000.0 * 60.0);
                _logger.LogInformation("... Setting refresh interval to {0} minutes", _indexRefreshOptions.IntervalInMinutes);
                _logger.LogInformation("... Completed initialization of IndexManager");
            }
            catch (Exception ex)
            {
                _logger.LogError(new EventId(1), ex, "Failed to initialize IndexManager with exception {0} - {1}", ex.GetType().ToString(), ex.Message);
                // Rethrows after logging, so bad refresh options fail construction instead of
                // producing a manager with no usable interval.
                throw;
            }
        }

        /// <summary>
        /// Hands the data service and freshly read config to the index's BuildIndex and returns its
        /// batch results. Exceptions pass to the caller.
        /// </summary>
        public BatchIndexResults RebuildIndex()
        {
            var config = _indexConfigService.GetConfig();
            _logger.LogDebug("Retrieved Config");
            var results = _index.BuildIndex(_indexDataService, config);

            _logger.LogInformation("rebuild complete.");

            return results;
        }

        /// <summary>
        /// The incremental counterpart of RebuildIndex, using the index's UpdateIndex.
        /// </summary>
        public BatchIndexResults UpdateIndex()
        {
            var config = _indexConfigService.GetConfig();
            var results = _index.UpdateIndex(_indexDataService, config);
            
            _logger.LogInformation("Index update complete.");
            return results;
        }

        public void Start()
        {
            _isRunning = true;

            // The rebuild runs on the caller's thread before the timer exists, so Start returns
            // only after it finishes, and the first scheduled update comes one interval later.
            if (_indexRefreshOptions.RebuildOnStart)
            {
                _logger.LogInformation("Initial rebuild triggered.");
                RebuildIndex();
            }
            else
            {
                _logger.LogInformation("Search Index Service started");
            }
            //Let the timer begin when we start
            _timer = new Timer(TimerCallback, null, _interval, Timeout.Infinite);
        }

        public void Stop()
        {
            if (_isRunning && _timer != null)
            {
                // Setting both due time and period to Infinite disarms the timer without disposing
                // it.
                _timer.Change(Timeout.Infinite, Timeout.Infinite);
                _isRunning = false;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. Update errors are logged and swallowed so that the re-arm
        /// below still runs and one failure does not end the schedule.
        /// </summary>
        private void TimerCallback(Object stateInfo = null)
        {
            _logger.LogInformation("Scheduled Index Update triggered.");
            try
            {
                UpdateIndex();
                _logger.LogInformation("Schedule Index Update completed.");
            }
            catch (Exception ex)
            {
                _logger.LogError(new EventId(1), ex, "Error of type '({0})-{1}' occured during scheduled update", ex.GetType().ToString(), ex.Message);
            }
            // Re-arming only after the update finishes is what keeps scheduled runs from
            // overlapping.
            _timer.Change(_interval, Timeout.Infinite);
        }
    }
    public interface IIndexManager
    {
        void Start();
        BatchIndexResults RebuildIndex();
        BatchIndexResults UpdateIndex();
    }
}
