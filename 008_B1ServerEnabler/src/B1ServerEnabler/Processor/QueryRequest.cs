using B1ServerEnabler.UOW;
using log4net;
using System.Reflection;

namespace B1ServerEnabler.Processor
{
	/// <summary>
	/// Handles requests for B1 Queries and user defined queries.
	/// </summary>
	/// <remarks>
	/// Valid Url Formats:
	/// [B1WebAPI]/*company*/query/*ID*/*runType*
	/// </remarks>
	public class QueryRequest : B1Request
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public const string QUERY_MODE_DEFN_TOKEN = "def";
		public const string QUERY_MODE_RUN_TOKEN = "run";
		private const string DATABASE_MODE = "hana";
			
		public override string ProcessRequest()
		{
			string xmlResult = null;
			string company = string.Empty;
			string queryID = null;
			string mode = null;

			//decode the passed token values
			DecodeTokenSpecialCharacters();

			// Decoding comes first so that the "def"/"run" comparisons below see the plain token
			// text.
			if (Tokens.Length == 2)
			{
				mode = QUERY_MODE_RUN_TOKEN;
				queryID = Tokens[1];

			}
			else if(Tokens.Length == 3)
			{
				//need to test for case where company is ommitted and run mode is ommited
				if (Tokens[2] == QUERY_MODE_DEFN_TOKEN || Tokens[2] == QUERY_MODE_RUN_TOKEN)
				{
					queryID = Tokens[1];
					mode = Tokens[2];
				}
				else //mode's omitted
				{
					company = Tokens[1];
					queryID = Tokens[2];
					mode = QUERY_MODE_RUN_TOKEN;
				}
			}
			else if (Tokens.Length == 4)
			{
				company = Tokens[1];
				queryID = Tokens[2];
				mode = Tokens[3];
           }

			// Token counts outside 2 to 4 leave mode null, which falls through to the run branch
			// with a null query ID.
			IQueryRunner runner = Runner.GetQueryRunner(Language);

			if (mode == QUERY_MODE_DEFN_TOKEN)
			{
				// key holds two parts; index 0 and 1 are passed to GetQueryDefinition, so the
				// runner must return at least two elements.
				int[] key = runner.GetQueryKey(company, queryID);
				// POST to a "def" URL replaces the definition with the posted XML; any other
				// method only reads it.
				if (HttpMethod == "POST")
				{
					xmlResult = runner.UpdateQuery(company, key, DataXML);
				}
				else
				{
					using (ObjectRunner objectRunner = Runner.GetObjectRunner(Language))
					{
						xmlResult = objectRunner.GetQueryDefinition(key[0], key[1]);
					}
				}
			}
            else
			{
				// Any mode other than "def", including a misspelt one, runs the query.
				xmlResult = runner.RunQuery(company, queryID, Parameters, true);
            }

			return xmlResult;
		}

		/// <summary>
		/// Tokens sent in as parameters are URL encoded.  This is required based on the nature of the data
		/// that will be sent as part of the information.  Tokens that need to be encoded come in as params (&token=value)
		/// and  tokens that are optional portions of the url ({token})
		/// </summary>
		private void DecodeTokenSpecialCharacters()
		{
			if (Tokens != null && Tokens.Length > 0)
			{
				for (int i = 0; i < Tokens.Length; i++)
				{
					Tokens[i] = System.Web.HttpUtility.UrlDecode(Tokens[i]);
				}
			}
		}
	}
}
