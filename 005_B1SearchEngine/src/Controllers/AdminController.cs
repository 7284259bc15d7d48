/*
 * Serves api/admin/batchstatus, which returns the index's latest batch indexing results exactly as
 * GetLatestResults reports them.
 */
using B1SearchEngine.Core;
using B1SearchEngine.Core.Interfaces;
using B1SearchEngine.Models;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Dynamic;

namespace B1SearchEngine.Controllers
{
    [Route("api/[controller]")]
    public class AdminController : Controller
    {
        private ISearchIndex<DynamicIndexItem> _index;

        public AdminController(ISearchIndex<DynamicIndexItem> index)
        {
            _index = index;
        }

        [HttpGet]
        [Route("batchstatus")]
        public BatchIndexResults Get()
        {
            return _index.GetLatestResults();
        }

        private static DateTime startTime = DateTime.Now; 
    }
}
