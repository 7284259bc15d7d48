/*
 * Reads index options from IndexConfig.json, resolved against the working directory, on every
 * call. Builds a field-name-to-analyzer map from its IndexedFields. Saving is not supported.
 */
using System;
using System.Collections.Generic;
using Lucene.Net.Analysis;
using Lucene.Net.Linq;
using Lucene.Net.Linq.Analysis;
using Lucene.Net.Util;
using System.IO;
using Newtonsoft.Json;
using B1SearchEngine.Models;

namespace B1SearchEngine.Core.Interfaces
{
    public class IndexConfigService : IIndexConfigService
    {
        public IndexOptions GetConfig()
        {
            return JsonConvert.DeserializeObject<IndexOptions>(File.ReadAllText("IndexConfig.json"));
        }

        /// <summary>
        /// Re-reads the file on each call. A field name listed twice makes Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        public Dictionary<string, Analyzer> GetAnalyzerMap()
        {
            var config = this.GetConfig();
            // Analyzers for the map are created with LUCENE_30, the same version SearchIndex uses.
            AnalyzerFactory analyzerFactory = new AnalyzerFactory(Lucene.Net.Util.LuceneVersion.LUCENE_30);
            Dictionary<string, Analyzer> analyzerMap = new Dictionary<string, Analyzer>();
            foreach (IndexField field in config.IndexedFields)
            {
                analyzerMap.Add(field.FieldName,analyzerFactory.GetInstance(field.Analyzer));
            }
            return analyzerMap;

        }

        public void SaveConfig(IndexOptions config)
        {
            throw new NotSupportedException();
        }
    }
}
