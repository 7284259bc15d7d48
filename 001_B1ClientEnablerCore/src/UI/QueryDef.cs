#region

using System.Linq;

#endregion

namespace B1ClientEnabler.Core.UI
{
    /// <summary>
    /// A helper object to run additional queries in the B1Xml object
    /// </summary>
    public class QueryDef
    {
        private string queryCategory;
        private string queryName;
        private string queryParameters;
        private string parentNode;

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryDef"/> class.
        /// </summary>
        public QueryDef() : this(string.Empty, string.Empty, string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryDef"/> class.
        /// </summary>
        /// <param name="queryCategory">The query category (folder name in "host/Query/.." to used.</param>
        /// <param name="queryName">Name of the query to have access to.</param>
        /// <param name="queryParameters">The query parameters.</param>
        /// <param name="parent">The parent.</param>
        public QueryDef(string queryCategory, string queryName, string queryParameters, string parent)
        {
            this.queryCategory = queryCategory;
            this.queryName = queryName;
            this.queryParameters = queryParameters;
            this.parentNode = parent;
        }

        /// <summary>
        /// Gets or sets the query category.
        /// </summary>
        /// <value>The query category.</value>
        public string QueryCategory
        {
            get { return queryCategory; }
            set { queryCategory = value; }
        }

        /// <summary>
        /// Gets or sets the name of the query.
        /// </summary>
        /// <value>The name of the query.</value>
        public string QueryName
        {
            get { return queryName; }
            set { queryName = value; }
        }

        /// <summary>
        /// Gets the query path.
        /// </summary>
        /// <value>The query path.</value>
        public string QueryPath
        {
            get
            {
                // For example, category "S", name "Q" and parameters "a,b" give
                // "/query/S/Q.aspx?[@a]&[@b]&". With no parameters the path ends in "?". Parameter
                // names are not trimmed.
                return "/query/" 
                    + (string.IsNullOrEmpty(queryCategory) ? "" : queryCategory + "/") + queryName + ".aspx" +
                       (string.IsNullOrEmpty(queryParameters) ? "?" : "?" + string.Join("", (from x in queryParameters.Split(new[]{
                        ','
                        }) select "[@" + x + "]&").ToArray()));
            }
        }

        /// <summary>
        /// Hashkey to insert the queries XML document into this document
        /// </summary>
        public string ParentNode
        {
            get { return parentNode; }
            set { parentNode = value; }
        }

    }
}
