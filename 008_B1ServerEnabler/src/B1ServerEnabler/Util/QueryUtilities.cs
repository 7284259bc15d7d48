using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Xml.Linq;
using B1ServerEnabler.Config;
using B1ServerEnabler.Utils;

namespace B1ServerEnabler.Util
{
    /// <summary>
    /// Query helpers over a configured company: named queries (Queries) run on its B1 database,
    /// and the key of a UDT row from its XML.
    /// </summary>
    public static class QueryUtilities
    {
        /// <summary>The Code and Name of a UDT row from its &lt;UDTEntry&gt; XML.</summary>
        public static KeyValuePair<string, string> ExtractUDTCodeName(XDocument udtEntry)
        {
            return new KeyValuePair<string, string>((string)udtEntry.Root.Element("Code"), (string)udtEntry.Root.Element("Name"));
        }

        /// <summary>Runs the named query on the company's B1 database (SQL Server or HANA).</summary>
        public static DataTable GetDataTableFromQuery(QueryName queryName, CompanyConnectionInfo cci)
        {
            string connectionString = ConnectionStringUtil.BuildConnectionString(ConnectionStringUtil.ConnectionStringType.B1, cci);
            using (DbConnection connection = ConnectionStringUtil.GetConnectionType(connectionString, cci.IsHana))
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = Queries.getQuery(queryName, cci.IsHana);
                DataTable table = new DataTable();
                ConnectionStringUtil.GetAdapter(command, cci.IsHana).Fill(table);
                return table;
            }
        }

        public static DataView GetDataViewFromQuery(QueryName queryName, CompanyConnectionInfo cci)
        {
            return GetDataTableFromQuery(queryName, cci).DefaultView;
        }
    }
}
