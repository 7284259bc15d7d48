using System;
using System.Reflection;
using log4net;
using B1ServerEnabler.UOW;

namespace B1ServerEnabler.Processor
{
	/// <summary>
	/// Handles requests for a list of categories or queries for a company, or to obtain a list of linked categories 
	/// or queries supported by B1 Server.
	/// </summary>
	/// <remarks>
	/// Valid URLS are:
	/// [B1WebAPI]/*company*/queries.aspx - to return a list of mssql queries
	/// [B1WebAPI]/*company*/categories.aspx - to return a list of mssql query categories
	/// [B1WebAPI]/queries.aspx - list of b1-server supported queries
	/// [B1WebAPI]/queries/*category*.aspx - list of b1-server supported queries in the category
	///	[B1WebAPI]/*company*/queries/*category*.aspx - list of mssql queries in the category
	/// </remarks>
	public class QueryListRequest : B1Request
	{
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Process the B1 Request, which must be a set of B1 Queries or category of queries.
		/// </summary>
		/// <returns>XML that represents all B1 Queries or the B1 Query category requested.</returns>
		public override string ProcessRequest()
		{
			IQueryRunner runner = Runner.GetQueryRunner(Language);

			// The token count decides the meaning: one token lists every query, two tokens name
			// either the categories list or one category.
			if (Tokens.Length == 1)
			{
				return runner.GetAllQueries();
			}
			else if (Tokens.Length == 2)
			{
				// "categories" is matched case-insensitively, so a category with that name can
				// never be listed through this path.
				if ("categories".Equals(Tokens[1], StringComparison.CurrentCultureIgnoreCase))
				{
					return runner.GetCategories();
				}
				else
				{
					string category = Tokens[1];
					return runner.GetAllQueries(category);
				}
			}
			else
			{
				// Three or more tokens are rejected rather than read as a category.
				throw new InvalidURLException("URLs beginning with /queries must be either [/queries.aspx] or [/queries/{categoryname].aspx].  [" + base.RequestPath + "] is not valid.");
			}
		}

	}
}
