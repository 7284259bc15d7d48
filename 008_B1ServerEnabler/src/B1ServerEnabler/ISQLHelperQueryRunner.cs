/*
 * Contract for running SQL whose parameters come from a NameValueCollection, returning a DataSet,
 * DataTable, int or single value.
 */
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using B1ServerEnabler.Util;

namespace B1ServerEnabler
{
	public interface ISqlHelperQueryRunner
	{
		/// <summary>
		/// The params array accepts any number of QueryInstance objects.
		/// </summary>
		DataSet ExecuteQueries(params QueryInstance[] queries);

		/// <summary>
		/// Only this member lets the caller choose the IsolationLevel.
		/// </summary>
		object RunSQLScalar(string preparedQuery, NameValueCollection parameters, IsolationLevel isoLevel);
		object RunUpdateScalar(string preparedQuery, NameValueCollection parameters);
		object RunReadScalar(string preparedQuery, NameValueCollection parameters);

		System.Data.DataTable ExecuteQuery(string Query, NameValueCollection parameters);
		
		int ExecuteNonQuery(string Query, NameValueCollection parameters);
		
		object ExecuteScalar(string Query, NameValueCollection parameters);
	}
}
