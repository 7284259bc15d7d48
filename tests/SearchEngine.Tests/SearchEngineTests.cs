using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using B1SearchEngine.Core;
using B1SearchEngine.Core.Interfaces;
using B1SearchEngine.Models;
using B1SearchEngine.Options;
using B1SearchEngine.Services;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.TokenAttributes;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using Xunit;

namespace SearchEngine.Tests
{
    /// <summary>
    /// The shipped IndexConfig.json (copied beside the tests), with the index files in a folder of
    /// the test's own.
    /// </summary>
    internal class TempIndexConfig : IIndexConfigService
    {
        private readonly IndexConfigService _shipped = new IndexConfigService();
        private readonly string _basePath;
        public TempIndexConfig(string basePath) { _basePath = basePath; }
        public IndexOptions GetConfig() { var config = _shipped.GetConfig(); config.IndexFilesBasePath = _basePath; return config; }
        public Dictionary<string, Analyzer> GetAnalyzerMap() => _shipped.GetAnalyzerMap();
        public void SaveConfig(IndexOptions config) => _shipped.SaveConfig(config);
    }

    /// <summary>
    /// The enabler's data, running an action the first time a batch of items is fetched.
    /// </summary>
    internal class DuringBatch : IIndexDataService
    {
        private readonly IIndexDataService _data;
        private Action _action;
        public DuringBatch(IIndexDataService data, Action action) { _data = data; _action = action; }
        public string GetAll() => _data.GetAll();
        public string Get(string itemCode) => _data.Get(itemCode);
        public IndexItemCounts GetNumberOfItems() => _data.GetNumberOfItems();
        public string GetItemsToUpdate(long lastB1TimeStamp) => _data.GetItemsToUpdate(lastB1TimeStamp);
        public string GetItemsBetween(int startNum, int endNum)
        {
            _action?.Invoke();
            _action = null;
            return _data.GetItemsBetween(startNum, endNum);
        }
    }

    public class SearchEngineTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "searchengine-" + Guid.NewGuid().ToString("N")) + "/";
        private readonly TempIndexConfig _config;
        private readonly IndexStateManager _state;
        private readonly SearchIndex<DynamicIndexItem> _index;
        private readonly FakeEnabler _enabler = new FakeEnabler();
        private readonly B1EnablerIndexDataService _dataService;

        private const string Pump = "{\"ItemCode\":\"A1000\",\"ItemName\":\"Hydraulic Pump\",\"B1TimeStamp\":\"5\"}";
        private const string Valve = "{\"ItemCode\":\"B2000\",\"ItemName\":\"Steel Valve\",\"B1TimeStamp\":\"6\"}";

        public SearchEngineTests()
        {
            _config = new TempIndexConfig(_dir);
            _state = new IndexStateManager(_config);
            _index = new SearchIndex<DynamicIndexItem>(_config, _state, NullLogger<SearchIndex<DynamicIndexItem>>.Instance);
            _dataService = new B1EnablerIndexDataService(Microsoft.Extensions.Options.Options.Create(
                new B1Enabler { Host = _enabler.Url, UserName = FakeEnabler.UserName, Password = FakeEnabler.Password }));
        }

        public void Dispose()
        {
            _enabler.Dispose();
            if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
        }

        // What POST api/items does with its body.
        private void Post(string json) => _index.UpdateOrInsert(JsonConvert.DeserializeObject<ExpandoObject>(json).ToDynamicIndexable(_config.GetConfig()));

        private string[] Keys(string query) => _index.Search(query).Select(x => x.Key).ToArray();

        [Fact]
        public void Search_TurnsLetterTermsIntoPrefixQueries_ButNotTermsWithDigits()
        {
            Post(Pump);
            Post(Valve);

            Assert.Equal(new[] { "A1000" }, Keys("pum"));
            Assert.Equal(new[] { "B2000" }, Keys("Stee"));
            Assert.Empty(Keys("a10"));
            Assert.Equal(new[] { "A1000" }, Keys("a1000"));
        }

        [Fact]
        public void TagsAnalyzer_SplitsOnCommasOnly()
        {
            var tokens = new List<string>();
            using (var stream = new TagsAnalyzer().GetTokenStream("Tags", "Hydraulic Pumps, valves,x"))
            {
                var term = stream.AddAttribute<ICharTermAttribute>();
                stream.Reset();
                while (stream.IncrementToken()) tokens.Add(term.ToString());
                stream.End();
            }
            Assert.Equal(new[] { "Hydraulic Pumps", " valves", "x" }, tokens);
        }

        [Fact]
        public void BuildIndex_IndexesTheEnablersItems_AndSwapsThemIn()
        {
            Post("{\"ItemCode\":\"Z9000\",\"ItemName\":\"Old Gear\"}");
            _enabler.Rows["SearchEngineItemCounts"] = "{\"@id\":\"1\",\"MinEntryNum\":\"1\",\"MaxEntryNum\":\"2\",\"NumOfItemsToIndex\":\"2\",\"MaxItemModifiedB1TimeStamp\":\"20\"}";
            _enabler.Rows["SearchEngineItemsBetween"] = "[" + Pump + "," + Valve + "]";

            var results = _index.BuildIndex(_dataService, _config.GetConfig());

            Assert.Equal(IndexStatus.Clean, results.Status);
            Assert.Equal(2, results.NumItemsAdded);
            Assert.Contains("/query/SearchEngineItemsBetween.aspx?StartNum=1&EndNum=201&accept=application/json", _enabler.Requests);
            Assert.Equal(new[] { "B2000" }, Keys("valve"));
            Assert.Empty(Keys("gear"));
            Assert.Equal(20, _state.GetLastB1UpdateTimeStamp());
        }

        [Fact]
        public void BuildIndex_AskedAgainWhileRunning_AnswersAlreadyRunning_AndTheRunningBuildIsSwappedIn()
        {
            _enabler.Rows["SearchEngineItemCounts"] = "{\"@id\":\"1\",\"MinEntryNum\":\"1\",\"MaxEntryNum\":\"2\",\"NumOfItemsToIndex\":\"2\",\"MaxItemModifiedB1TimeStamp\":\"20\"}";
            _enabler.Rows["SearchEngineItemsBetween"] = "[" + Pump + "," + Valve + "]";
            BatchIndexResults update = null, rebuild = null;
            // The scheduled update and a user's rebuild arrive, on a thread of their own, while the
            // first batch is fetched.
            var other = new System.Threading.Thread(() =>
            {
                update = _index.UpdateIndex(_dataService, _config.GetConfig());
                rebuild = _index.BuildIndex(_dataService, _config.GetConfig());
            });
            var duringBatch = new DuringBatch(_dataService, () => { other.Start(); other.Join(); });

            var results = _index.BuildIndex(duringBatch, _config.GetConfig());

            Assert.Equal((IndexStatus.AlreadyRunning, IndexStatus.AlreadyRunning), (update.Status, rebuild.Status));
            Assert.Equal(IndexStatus.Clean, results.Status);
            Assert.Equal(new[] { "B2000" }, Keys("valve"));
        }

        [Fact]
        public void BuildIndex_ThatFails_KeepsTheTimeStamp()
        {
            _state.UpdateLastB1UpdateTimeStamp(5);
            // Six batches (1 to 1001) whose rows are no items: more failures than the five allowed.
            _enabler.Rows["SearchEngineItemCounts"] = "{\"@id\":\"1\",\"MinEntryNum\":\"1\",\"MaxEntryNum\":\"1001\",\"NumOfItemsToIndex\":\"6\",\"MaxItemModifiedB1TimeStamp\":\"20\"}";
            _enabler.Rows["SearchEngineItemsBetween"] = "[1,2]";

            var results = _index.BuildIndex(_dataService, _config.GetConfig());

            Assert.Equal(IndexStatus.Fail, results.Status);
            Assert.Equal(5, _state.GetLastB1UpdateTimeStamp());
        }

        [Fact]
        public void UpdateIndex_UpsertsItemsChangedSinceTheLastTimeStamp()
        {
            Post(Pump);
            _state.UpdateLastB1UpdateTimeStamp(5);
            _enabler.Rows["SearchEngineItemsToUpdate"] = "{\"@id\":\"1\",\"ItemCode\":\"A1000\",\"ItemName\":\"Gear Box\",\"B1TimeStamp\":\"30\"}";

            var results = _index.UpdateIndex(_dataService, _config.GetConfig());

            Assert.Equal(IndexStatus.Clean, results.Status);
            Assert.Equal("/query/SearchEngineItemsToUpdate.aspx?LastB1TimeStamp=5&accept=application/json", _enabler.Requests.Single());
            Assert.Equal(new[] { "A1000" }, Keys("gear"));
            Assert.Empty(Keys("pump"));
            Assert.Equal(30, _state.GetLastB1UpdateTimeStamp());
        }

        [Fact]
        public void UpdateIndex_EnablerError_FailsAndKeepsTheTimeStamp()
        {
            _state.UpdateLastB1UpdateTimeStamp(5);
            _enabler.Status = "ERROR";

            var results = _index.UpdateIndex(_dataService, _config.GetConfig());

            Assert.Equal(IndexStatus.Fail, results.Status);
            Assert.Single(results.FailedIndexResults);
            Assert.Equal(5, _state.GetLastB1UpdateTimeStamp());
        }
    }
}
