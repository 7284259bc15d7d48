/*
 * Chooses a query runner for a company connection: CreateSqlHelper returns a HanaHelper when the
 * connection info is flagged as HANA, otherwise a SQLHelper, both built from the given connection
 * string.
 */
using B1ServerEnabler.Util;


namespace B1ServerEnabler
{
	public class SqlHelperRunnerFactory
	{
		private string company;
		public SqlHelperRunnerFactory()
		{
		}

		public SqlHelperRunnerFactory(string company)
		{
			this.company = company;
		}

		public ISqlHelperQueryRunner CreateSqlHelper(Config.CompanyConnectionInfo connInfo, string connectionString )
		{

			ISqlHelperQueryRunner sql;
			if (connInfo.IsHana)
			{
				sql = new HanaHelper(connectionString);
			}
			else
			{

				sql = new SQLHelper(connectionString);
			}

			return sql;

		}
	
	}
}
