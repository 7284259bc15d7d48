namespace B1ServerEnabler.Util
{
    using System.Collections.Specialized;

    /// <summary>
    /// A query to run with its parameters; its result table is named QueryName.
    /// </summary>
    public class QueryInstance
    {
        public QueryInstance(string queryName, string querySql)
        {
            QueryName = queryName;
            QuerySQL = querySql;
            Params = new NameValueCollection();
        }

        public string QueryName { get; private set; }
        public string QuerySQL { get; private set; }
        public NameValueCollection Params { get; private set; }

        public bool HasParams()
        {
            return Params.Count > 0;
        }
    }
}
