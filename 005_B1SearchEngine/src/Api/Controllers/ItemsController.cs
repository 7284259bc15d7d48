/*
 * Serves the search index over HTTP: free-text search, lookup by key, reindexing one item from the
 * data service or from a posted body, and a full rebuild or an incremental update of the whole
 * index. Each indexed item keeps its source data as JSON in ObjectData, and the read paths turn
 * that JSON back into an ExpandoObject. Write paths fetch the current IndexOptions on every call
 * before building a DynamicIndexItem. Most actions log failures and answer with an empty result or
 * status 500.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using B1SearchEngine.Controllers;
using B1SearchEngine.Core;
using B1SearchEngine.Core.Interfaces;
using B1SearchEngine.Models;
using B1SearchEngine.Options;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;

namespace B1SearchEngine.Api.Controllers
{
    /// <summary>
    /// Applies the CORS policy named AllowAll, and the route template resolves to api/items for
    /// every action below.
    /// </summary>
    [EnableCors("AllowAll")]
    [Route("api/[controller]")]
    public class ItemsController : Controller
    {
        private readonly ISearchIndex<DynamicIndexItem> _index;
        private readonly IIndexDataService _indexDataService;
        private readonly B1Enabler _enablerOptions;
        private readonly IIndexConfigService _indexConfigService;
        private readonly ILogger<ItemsController> _logger;
        private readonly IIndexManager _indexManager;

        public ItemsController(
            IOptions<B1Enabler> optionsAccessor,
            ISearchIndex<DynamicIndexItem> index,
            IIndexDataService indexDataService,
            IIndexConfigService indexConfigService,
            ILogger<ItemsController> logger,
            IIndexManager indexManager
        )
        {
            _enablerOptions = optionsAccessor.Value;
            _index = index;
            _indexDataService = indexDataService;
            _indexConfigService = indexConfigService;
            _logger = logger;
            _indexManager = indexManager;
        }

        // GET api/items?query=
        [HttpGet]
        public IEnumerable<object> Search(string query)
        {
            try
            {
                // A null or empty query returns an empty list without touching the index.
                if (string.IsNullOrEmpty(query))
                {
                    return new List<ExpandoObject>();
                }
                // Each hit's ObjectData JSON becomes an ExpandoObject, so the response carries the
                // item's own fields rather than the index wrapper.
                return _index.Search(query).Select(x => JsonConvert.DeserializeObject<ExpandoObject>(x.ObjectData));
            }
            catch (Exception ex)
            {
                _logger.LogError("{0} - {1}", ex.Message, ex.StackTrace);
                return new List<object>();
            }
        }

        [HttpGet("{key}")]
        public IActionResult Get(string key)
        {
            // Builds a field query, so key A100 becomes the query string Key:A100, and uses only
            // the first hit.
            var item = _index.Search($"Key:{key}").FirstOrDefault();
            if (item == null)
            {
                return NotFound();
            }
            var dynamicItem = JsonConvert.DeserializeObject<ExpandoObject>(item.ObjectData);
            return new ObjectResult(dynamicItem);
        }

        // GET api/items/{itemcode}/rebuild
        [Route("{itemCode}/rebuild")]
        [HttpGet]
        public IActionResult Update(string itemCode)
        {
            try
            {
                var config = _indexConfigService.GetConfig();
                var serializableItemData = _indexDataService.Get(itemCode);
                // A null or empty payload from the data service is treated as an unknown item code
                // and answered with 404.
                if (string.IsNullOrEmpty(serializableItemData))
                {
                    return NotFound();
                }
                // The converter is built from the current config, which decides how the raw JSON
                // is mapped onto index fields.
                var indexableItem = JsonConvert.DeserializeObject<DynamicIndexItem>(serializableItemData, new DynamicIndexItemConverter(config));
                _index.UpdateOrInsert(indexableItem);
                // Responds with the source JSON as a dynamic object, not with the indexed form.
                return new ObjectResult(JsonConvert.DeserializeObject<ExpandoObject>(serializableItemData));
            }
            catch (Exception ex)
            {
                _logger.LogError("{0} - {1}", ex.Message, ex.StackTrace);
                return StatusCode(500);
            }
        }

        // POST api/items
        [HttpPost]
        public IActionResult Post([FromBody]ExpandoObject item)
        {
            // Converts the posted body using the same current config and then upserts it. No catch
            // here, so failures go to the framework's error handling.
            var indexable = item.ToDynamicIndexable(_indexConfigService.GetConfig());
            
            _index.UpdateOrInsert(indexable);
            return new ObjectResult(item);
        }

        [HttpGet]
        [Route("indexdetails")]
        public IndexOptions GetIndexDetails()
        {
            try
            {
                return _indexConfigService.GetConfig();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                // When reading the config fails, callers get a default IndexOptions instead of an
                // error status.
                return new IndexOptions();
            }
        }

        [HttpGet]
        [Route("rebuild")]
        public IActionResult Rebuild()
        {
            _logger.LogInformation("Rebuild triggered user.");
            try
            {
                // The full rebuild runs inside the request, so the response waits for it to
                // finish, and the batch results become the body.
                var results = _indexManager.RebuildIndex();
                _logger.LogInformation("User triggered rebuild complete");
                return new ObjectResult(results);
            }
            catch (Exception ex)
            {
                _logger.LogError("User triggered rebuild failed with exception: {0}", ex.Message);
                return StatusCode(500);
            }
        }

        [HttpGet]
        [Route("update")]
        public IActionResult UpdateIndex()
        {
            _logger.LogInformation("Update Index triggered user.");
            
            try
            {
                // Follows the same pattern as Rebuild, but for the incremental update.
                var results = _indexManager.UpdateIndex();
                _logger.LogInformation("User triggered Update Index complete");
                return new ObjectResult(results);
            }
            catch (Exception ex)
            {
                _logger.LogError("User triggered update failed with exception: {0}", ex.Message);
                return StatusCode(500);
            }
        }
    }
}
