/*
 * Declares a contract for turning a field's text into Lucene tokens.
 */
using Lucene.Net.Analysis;
using System.IO;

namespace B1SearchEngine.Models
{
    public interface ITagsAnalyzer
    {
        TokenStream TokenStream(string fieldName, TextReader reader);
    }
}
