// Stand-in for Lucene.Net.Linq.Analysis.PerFieldAnalyzer, written from its callers in 006 (SearchIndex.GetMapper).
using System.Collections.Generic;
using Lucene.Net.Analysis;

namespace Lucene.Net.Linq.Analysis
{
    /// <summary>Uses the analyzer added for a field name, else the default one.</summary>
    public class PerFieldAnalyzer : AnalyzerWrapper
    {
        private readonly Analyzer _defaultAnalyzer;
        private readonly Dictionary<string, Analyzer> _analyzers = new Dictionary<string, Analyzer>();

        public PerFieldAnalyzer(Analyzer defaultAnalyzer) : base(PER_FIELD_REUSE_STRATEGY)
        {
            _defaultAnalyzer = defaultAnalyzer;
        }

        public void AddAnalyzer(string fieldName, Analyzer analyzer)
        {
            _analyzers[fieldName] = analyzer;
        }

        protected override Analyzer GetWrappedAnalyzer(string fieldName)
        {
            return _analyzers.TryGetValue(fieldName, out var analyzer) ? analyzer : _defaultAnalyzer;
        }
    }
}
