using System;
using System.Reflection;
using log4net;
using System.Web;
using B1ServerEnabler.UOW;

namespace B1ServerEnabler.Processor
{
	/// <summary>
	/// Handles requests for B1 Queries and user defined queries.
	/// </summary>
	/// <remarks>
	/// Valid Url Format:
	/// [B1WebAPI]/*company*/query/*name*/*mode* or [B1WebAPI]/*company*/query/*name*
	/// where mode can be <em>run</em> - returns query cols/row data, <em>def</em> - returns the defintion.
	/// </remarks>
	public class QueryScalarRequest : B1Request
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		public const string QUERY_MODE_RUN_TOKEN = "run";
		public const string QUERY_MODE_DEFN_TOKEN = "def";

		public override string ProcessRequest()
		{
			string xmlResult = null;
			string company = string.Empty;
			string queryID = string.Empty;
			string mode = string.Empty;

			if (Tokens.Length == 2)
			{
				// Unlike QueryRequest, these branches do not URL-decode the tokens, so the ID is
				// used exactly as sent.
				queryID = Tokens[1]; //note, exact match required in this case for legacy support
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
				}
			}
			else if (Tokens.Length == 4)
			{
				company = this.Tokens[1];
				queryID = this.Tokens[2];
				mode = this.Tokens[3];
			}

			// Only a non-empty POST returns anything; GET and an empty body return null, and the
			// parsed mode is never used.
			if (HttpMethod == "POST" && DataXML != string.Empty)
			{
				log.Debug("QUERY SCALAR INFO RECEIVED - " + HttpUtility.UrlDecode(DataXML));
				
				IQueryRunner runner = Runner.GetQueryRunner(Language);

				//decode the post data, get it into params.
				string[] nvps = DataXML.Split('&');
				// The body has the form "?a=1&?b=2": each pair's first character is dropped as the
				// "?". A pair without "=" throws IndexOutOfRangeException, and a repeated name
				// throws if Parameters is a dictionary.
				foreach (string nvp in nvps)
				{
					//no validation here, as it should be an encoded method which we will trust for now - if blank will fail at next level.
					string[] keyvaluepair = nvp.Split('=');
					//remove the ?
					Parameters.Add(keyvaluepair[0].Remove(0, 1), keyvaluepair[1]);
				}

				xmlResult = runner.RunQuery(company, queryID,Parameters, true);
			}

			return xmlResult;
		}

	}
}
