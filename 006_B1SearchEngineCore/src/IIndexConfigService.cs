/*
 * Contract for loading and saving index options and for mapping each indexed field name to its
 * Lucene analyzer.
 */
using B1SearchEngine.Models;
using Lucene.Net.Analysis;
using System.Collections.Generic;


namespace B1SearchEngine.Core
{
    public interface IIndexConfigService
    {
        IndexOptions GetConfig();
        void SaveConfig(IndexOptions config);

        Dictionary<string, Analyzer> GetAnalyzerMap();
    }
}
