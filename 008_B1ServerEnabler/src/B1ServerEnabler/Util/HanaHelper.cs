using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.Odbc;

namespace B1ServerEnabler.Util
{
    /// <summary>
    /// SQLHelper's counterpart for SAP HANA, over ODBC: parameters are positional ("?") and are
    /// bound in the order of the collection.
    /// </summary>
    public class HanaHelper : ISqlHelperQueryRunner
    {
        private readonly string connectionString;

        public HanaHelper(string connStr)
        {
            this.connectionString = connStr;
        }

        public object RunUpdateScalar(string preparedQuery, NameValueCollection parameters)
        {
            return RunSQLScalar(preparedQuery, parameters, IsolationLevel.ReadCommitted);
        }

        public object RunReadScalar(string preparedQuery, NameValueCollection parameters)
        {
            return RunSQLScalar(preparedQuery, parameters, IsolationLevel.ReadUncommitted);
        }

        public object RunSQLScalar(string preparedQuery, NameValueCollection parameters, IsolationLevel isoLevel)
        {
            using (OdbcConnection conn = new OdbcConnection(connectionString))
            {
                conn.Open();
                using (OdbcTransaction trans = conn.BeginTransaction(isoLevel))
                {
                    OdbcCommand command = CreateCommand(conn, preparedQuery, parameters);
                    command.Transaction = trans;
                    object result = command.ExecuteScalar() ?? string.Empty;
                    trans.Commit();
                    return result;
                }
            }
        }

        /// <summary>Runs the queries in order on one connection, each into a table named after it.</summary>
        public DataSet ExecuteQueries(params QueryInstance[] queries)
        {
            DataSet result = new DataSet();
            using (OdbcConnection conn = new OdbcConnection(connectionString))
            {
                conn.Open();
                foreach (QueryInstance query in queries)
                {
                    using (OdbcDataReader reader = CreateCommand(conn, query.QuerySQL, query.HasParams() ? query.Params : null).ExecuteReader())
                    {
                        result.Load(reader, LoadOption.PreserveChanges, query.QueryName);
                    }
                }
            }
            return result;
        }

        public DataTable ExecuteQuery(string Query, NameValueCollection parameters)
        {
            DataTable result = new DataTable();
            using (OdbcConnection conn = new OdbcConnection(connectionString))
            {
                new OdbcDataAdapter(CreateCommand(conn, Query, parameters)).Fill(result);
            }
            return result;
        }

        public int ExecuteNonQuery(string Query, NameValueCollection parameters)
        {
            using (OdbcConnection conn = new OdbcConnection(connectionString))
            {
                conn.Open();
                return CreateCommand(conn, Query, parameters).ExecuteNonQuery();
            }
        }

        public object ExecuteScalar(string Query, NameValueCollection parameters)
        {
            using (OdbcConnection conn = new OdbcConnection(connectionString))
            {
                conn.Open();
                return CreateCommand(conn, Query, parameters).ExecuteScalar();
            }
        }

        private static OdbcCommand CreateCommand(OdbcConnection conn, string query, NameValueCollection parameters)
        {
            OdbcCommand command = conn.CreateCommand();
            command.CommandText = query;
            if (parameters != null)
            {
                foreach (string key in parameters.Keys)
                {
                    command.Parameters.AddWithValue(key, (object)parameters[key] ?? DBNull.Value);
                }
            }
            return command;
        }
    }
}
