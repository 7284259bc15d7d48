/*
 * Runs parameterized SQL against the database named by the connection string given at
 * construction. The scalar path opens a connection and wraps the command in a transaction at a
 * chosen isolation level. It commits on success, or logs and rolls back on error. The batch path
 * loads several named result sets into one DataSet over a single connection, and the remaining
 * query methods each open their own connection without an explicit transaction. An extension
 * method picks a database name from company connection info by connection type.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Specialized;
using log4net;
using log4net.Appender;
using System.Reflection;
using B1ServerEnabler.Config;
using ZedData;

namespace B1ServerEnabler.Util
{
    public class SQLHelper : QueryUtils, ISqlHelperQueryRunner
    {
        /// <summary>
        /// Set once by the constructor and read by each method that opens its own connection; the
        /// methods taking a transaction use that transaction's connection instead.
        /// </summary>
        private string connectionString;

        private static readonly ILog log = LogManager.GetLogger
          (MethodBase.GetCurrentMethod().DeclaringType);

        public SQLHelper(string connStr)
        {
            this.connectionString = connStr;
        }

        public object RunUpdateScalar(string preparedQuery, NameValueCollection parameters)
        {
            // Read-committed isolation, so the statement does not see other transactions'
            // uncommitted changes.
            return this.RunSQLScalar(preparedQuery, parameters, System.Data.IsolationLevel.ReadCommitted);
        }

        public object RunReadScalar(string preparedQuery, NameValueCollection parameters)
        {
            // Read-uncommitted allows dirty reads, so the value may include changes that another
            // transaction later rolls back.
            return this.RunSQLScalar(preparedQuery, parameters, System.Data.IsolationLevel.ReadUncommitted);
        }

        public object RunSQLScalar(string preparedQuery, NameValueCollection parameters, System.Data.IsolationLevel isoLevel)
        {
            object result = null;
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();

                // On failure the error is logged with the SQL text, the transaction is rolled back
                // and null is returned instead of throwing, so null means failure, while a
                // successful query with no rows returns an empty string.
                SqlTransaction trans = conn.BeginTransaction(isoLevel);
                try
                {
                    result = this.ExecuteSqlQueryScalar(preparedQuery, parameters, trans);
                    // Reached only after the scalar has been read; any exception skips the commit
                    // and goes to the rollback.
                    trans.Commit();
                }
                catch (Exception e)
                {
                    log.Error(string.Format("Failed while executing SQL '{0}'", preparedQuery), e);
                    trans.Rollback();
                }
            }
            return result;
        }

        public object ExecuteSqlQueryScalar(string preparedQuery, NameValueCollection parameters, SqlTransaction trans)
        {
            object result = null;

            // The command runs on the transaction's own connection, which must already be open,
            // and the caller owns the commit or rollback.
            SqlCommand command = trans.Connection.CreateCommand();
            command.CommandText = preparedQuery;
            command.Transaction = trans;
            LoadParametersIntoCommand(parameters, command);

            result = command.ExecuteScalar();

            // ExecuteScalar yields null when no rows come back, so a SELECT matching nothing
            // returns "" here, while a NULL first cell arrives as DBNull and passes through
            // unchanged.
            if (result == null) result = string.Empty;

            return result;
        }

        public int ExecuteUpdateSql(string preparedSql, NameValueCollection parameters, System.Data.Common.DbTransaction trans)
        {
            // Uses the provider-neutral base types and returns the affected-row count, leaving
            // commit or rollback to the caller.
            System.Data.Common.DbConnection conn = trans.Connection;
            System.Data.Common.DbCommand command = conn.CreateCommand();
            command.Connection = conn;
            command.Transaction = trans;
            command.CommandText = preparedSql;
            LoadParametersIntoCommand(parameters, command);
            return command.ExecuteNonQuery();
        }

        public DataSet ExecuteQueries(params QueryInstance[] queries)
        {
            DataSet result = new DataSet();
            using (SqlConnection sqlConnection = new SqlConnection(connectionString))
            {
                sqlConnection.Open();
                // All queries share one open connection and run in array order; an exception stops
                // the remaining queries and propagates to the caller.
                foreach (QueryInstance query in queries)
                {
                    RunQuery(sqlConnection, result, query);
                }
            }
            return result;
        }

        private void RunQuery(SqlConnection sqlConnection, DataSet result, QueryInstance query)
        {
            using (SqlCommand sqlCommand = sqlConnection.CreateCommand())
            {
                sqlCommand.CommandText = query.QuerySQL;
                if (query.HasParams())
                {
                    QueryRunner.LoadParametersIntoCommand(query.Params, sqlCommand);
                }
                using (SqlDataReader reader = sqlCommand.ExecuteReader())
                {
                    // Each reader fills a table named by QueryName; if that table already exists,
                    // rows load into it under PreserveChanges, so two queries with the same name
                    // share one table.
                    result.Load(reader, LoadOption.PreserveChanges, query.QueryName);
                }
            }
        }

        private static void LoadParametersIntoCommand(NameValueCollection parameters, System.Data.Common.DbCommand sqlCommand)
        {
            if (parameters != null)
            {
                foreach (string paramKey in parameters.Keys)
                {
                    // Example: key "id" becomes "@id", while "@id" is kept as is.
                    string paramName = paramKey.StartsWith("@") ? paramKey : "@" + paramKey;
                    System.Data.Common.DbParameter param = sqlCommand.CreateParameter();
                    param.ParameterName = paramName;
                    // A null value becomes DBNull so SQL receives NULL; a key holding several
                    // values reads as one comma-joined string.
                    if (parameters[paramKey] == null)
                    {
                        param.Value = DBNull.Value;
                    }
                    else
                    {
                        param.Value = parameters[paramKey];
                    }
                    sqlCommand.Parameters.Add(param);
                }
            }
        }

        // SQLHelper.cs - Opens a connection to SQL, executes the query and returns the results. 
        public DataTable ExecuteQuery(String Query, NameValueCollection parameters)
        {
            var result = new DataTable();

            using (SqlConnection cnn = new SqlConnection(connectionString))
            {

                SqlCommand cmd = new SqlCommand();
                cmd.Connection = cnn;
                cmd.CommandText = Query;
                // Keys are used unchanged as parameter names, with none of the "@" prefixing that
                // LoadParametersIntoCommand applies.
                for (int i = 0; i < parameters.Count; i++)
                {
                    cmd.Parameters.AddWithValue(parameters.GetKey(i), parameters.Get(i));
                }

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                // Fill opens the closed connection and closes it again, which is why no Open call
                // comes first.
                da.Fill(result);
            }

            return result;
        }

        public int ExecuteNonQuery(String Query, NameValueCollection parameters)
        {
            int result = -1;
            using (SqlConnection cnn = new SqlConnection(connectionString))
            {
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = cnn;
                cmd.CommandText = Query;
                for (int i = 0; i < parameters.Count; i++)
                {
                    cmd.Parameters.AddWithValue(parameters.GetKey(i), parameters.Get(i));
                }
                cnn.Open();
                result = cmd.ExecuteNonQuery();
                cnn.Close();
            }

            return result;
        }

        public object ExecuteScalar(String Query, NameValueCollection parameters)
        {
            object result = -1;
            using (SqlConnection cnn = new SqlConnection(connectionString))
            {
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = cnn;
                cmd.CommandText = Query;
                for (int i = 0; i < parameters.Count; i++)
                {
                    cmd.Parameters.AddWithValue(parameters.GetKey(i), parameters.Get(i));
                }
                cnn.Open();
                // Unlike ExecuteSqlQueryScalar, a query with no rows returns null here, not an
                // empty string.
                result = cmd.ExecuteScalar();
                cnn.Close();
            }            

            return result;
        }
    }

    public static class ConnectionStringTypeMethods
    {
        /// <summary>
        /// ZED prefers ZedDb and falls back to CompanyDb when ZedDb is null or empty; LICENCE
        /// returns a fixed name; B1 and any other type return an empty string.
        /// </summary>
        public static string getDatabaseName(this ConnectionStringUtil.ConnectionStringType type, CompanyConnectionInfo cci)
        {
            switch (type)
            {
                case ConnectionStringUtil.ConnectionStringType.ZED:
                    if (!string.IsNullOrEmpty(cci.ZedDb))
                    {
                        return cci.ZedDb;
                    }
                    else
                    {
                        return cci.CompanyDb;
                    }
                case ConnectionStringUtil.ConnectionStringType.LICENCE:
                    return "welnoTraLicensing";
                case ConnectionStringUtil.ConnectionStringType.B1:
                    return "";
                default:
                    return "";
            }
        }
    }   
}
