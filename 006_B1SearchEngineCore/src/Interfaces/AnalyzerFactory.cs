/*
 * Turns an analyzer name from configuration into a new Lucene analyzer. The stored Lucene version
 * is passed to the analyzers whose constructors take one.
 */
using B1SearchEngine.Models;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Analysis.Core;
using System;
using Version = Lucene.Net.Util.LuceneVersion;

namespace B1SearchEngine.Core.Interfaces
{
    public class AnalyzerFactory
    {
        private Version _version;
        public AnalyzerFactory(Version version)
        {
            this._version = version;
        }
        /// <summary>
        /// Names must match exactly, with case. Each call builds a fresh instance, and any unknown,
        /// misspelled or null name falls through to KeywordAnalyzer, which keeps the whole value as
        /// one token.
        /// </summary>
        public Analyzer GetInstance(string analyzerName)
        {
            if (analyzerName == "StandardAnalyzer")
            {
                return new StandardAnalyzer(_version);
            }
            else if (analyzerName == "WhitespaceAnalyzer")
            {
                return new WhitespaceAnalyzer(_version);
            }
            else if(analyzerName == "TagsAnalyzer")
            {
                // TagsAnalyzer and KeywordAnalyzer are built without the version.
                return new TagsAnalyzer();
            }else if(analyzerName == "KeywordAnalyzer")
            {
                return new KeywordAnalyzer();
            }else if(analyzerName == "StopAnalyzer")
            {
                return new StopAnalyzer(_version);
            }else if(analyzerName == "SimpleAnalyzer")
            {
                return new SimpleAnalyzer(_version);
            }
            //This is the desired behavior as we want the updates to be exectly as provided without any changes from all analyzers!
            return new KeywordAnalyzer();
        }
    }
}
