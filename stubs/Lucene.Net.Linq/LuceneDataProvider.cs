// Stand-in for Lucene.Net.Linq's LuceneDataProvider, sessions and Where(Query), written from their callers in 006 (SearchIndex).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Lucene.Net.Analysis.Core;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Search;
using Lucene.Net.Store;
using Lucene.Net.Util;

namespace Lucene.Net.Linq
{
    public class LuceneDataProvider : IDisposable
    {
        private readonly Directory _directory;
        private readonly LuceneVersion _version;
        private IndexWriter _writer;

        public LuceneDataProvider(Directory directory, LuceneVersion version)
        {
            _directory = directory;
            _version = version;
        }

        internal IndexWriter Writer => _writer ??= new IndexWriter(_directory, new IndexWriterConfig(_version, new KeywordAnalyzer()));

        public ISession<T> OpenSession<T>() where T : new()
        {
            return OpenSession(new ReflectionDocumentMapper<T>(_version));
        }

        public ISession<T> OpenSession<T>(ReflectionDocumentMapper<T> documentMapper)
        {
            return new LuceneSession<T>(this, documentMapper);
        }

        public IQueryable<T> AsQueryable<T>() where T : new()
        {
            return new LuceneQueryable<T>(_directory, new ReflectionDocumentMapper<T>(_version), new MatchAllDocsQuery());
        }

        public void Dispose()
        {
            _writer?.Dispose();
        }
    }

    /// <summary>A provider that only reads; it opens no writer.</summary>
    public class ReadOnlyLuceneDataProvider : LuceneDataProvider
    {
        public ReadOnlyLuceneDataProvider(Directory directory, LuceneVersion version) : base(directory, version) { }
    }

    /// <summary>Collects adds and deletes; Commit (or Dispose) writes them. Adding an item replaces the documents with its key.</summary>
    public interface ISession<T> : IDisposable
    {
        void Add(T item);
        void DeleteAll();
        void Commit();
    }

    internal class LuceneSession<T> : ISession<T>
    {
        private readonly LuceneDataProvider _provider;
        private readonly ReflectionDocumentMapper<T> _mapper;
        private readonly List<T> _additions = new List<T>();
        private bool _deleteAll;

        public LuceneSession(LuceneDataProvider provider, ReflectionDocumentMapper<T> mapper)
        {
            _provider = provider;
            _mapper = mapper;
        }

        public void Add(T item) => _additions.Add(item);

        public void DeleteAll()
        {
            _deleteAll = true;
            _additions.Clear();
        }

        public void Commit()
        {
            var writer = _provider.Writer;
            if (_deleteAll) writer.DeleteAll();
            foreach (var item in _additions)
            {
                var doc = new Document();
                _mapper.ToDocument(item, doc);
                var keyQuery = _mapper.KeyQuery(item);
                if (keyQuery != null) writer.DeleteDocuments(keyQuery);
                writer.AddDocument(doc, _mapper.Analyzer);
            }
            writer.Commit();
            _additions.Clear();
            _deleteAll = false;
        }

        public void Dispose() => Commit();
    }

    internal class LuceneQueryable<T> : IQueryable<T> where T : new()
    {
        private readonly Directory _directory;
        private readonly ReflectionDocumentMapper<T> _mapper;
        internal readonly Query Query;

        public LuceneQueryable(Directory directory, ReflectionDocumentMapper<T> mapper, Query query)
        {
            _directory = directory;
            _mapper = mapper;
            Query = query;
        }

        internal LuceneQueryable<T> With(Query query) => new LuceneQueryable<T>(_directory, _mapper, query);

        public IEnumerator<T> GetEnumerator()
        {
            var results = new List<T>();
            using (var reader = DirectoryReader.Open(_directory))
            {
                var searcher = new IndexSearcher(reader);
                foreach (var hit in searcher.Search(Query, Math.Max(1, reader.MaxDoc)).ScoreDocs)
                {
                    var item = new T();
                    _mapper.ToObject(searcher.Doc(hit.Doc), null, item);
                    results.Add(item);
                }
            }
            return results.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public Type ElementType => typeof(T);
        public Expression Expression => Expression.Constant(this);
        public IQueryProvider Provider => new EnumerableQuery<T>(this);
    }

    public static class LuceneMethods
    {
        /// <summary>Narrows a provider's query to the documents the Lucene query matches.</summary>
        public static IQueryable<T> Where<T>(this IQueryable<T> source, Query query) where T : new()
        {
            var queryable = (LuceneQueryable<T>)source;
            var combined = new BooleanQuery { { queryable.Query, Occur.MUST }, { query, Occur.MUST } };
            return queryable.With(combined);
        }
    }
}
