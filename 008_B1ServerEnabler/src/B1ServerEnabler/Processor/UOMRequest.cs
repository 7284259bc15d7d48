/*
 * Handles unit-of-measure records by HTTP method, compared case-insensitively. GET accepts
 * uom/get/{AbsEntry} and returns the runner's XML for that entry. POST gets the action and entry
 * from ParseTokensForPost and calls the matching insert, update or delete. It then builds a uow
 * XML status carrying the entry. Errors propagate as exceptions.
 */
using System;
using log4net;
using System.Reflection;
using System.Data.SqlClient;

namespace B1ServerEnabler.Processor {
	/// <summary>
	/// Class to process UOM requests.
	/// </summary>
	public class UOMRequest : B1Request {

		private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// {{ and }} become literal braces after formatting, and {0} receives RequestPath.
		/// </summary>
		private const string INVALID_POST_URL_MESSAGE = "POST URLs to UOMRequest should have the format 'uom/{{update|delete}}/{{AbsEntry}}.aspx' or 'uom/insert.aspx'.  A URL of '{0}' was passed instead.";
		private const string INVALID_GET_URL_MESSAGE = "GET URLs to UOMRequest should have the format 'uom/get/{{AbsEntry}}.aspx', AbsEntry as int.  A URL of '{0}' was passed instead.";

		/// <summary>
		/// Process the UoM request.
		/// </summary>
		/// <returns></returns>
		public override string ProcessRequest() {

			switch(HttpMethod.ToUpper()) {
				case "GET":
					return ProcessRequest_Get();
				case "POST":
					return ProcessRequest_Post();
				default:
					throw new B1EnablerException("UOMRequest doesn't support the '" + HttpMethod + "' HTTP Method");
			}
		}

		private string ProcessRequest_Post() {
			// Jump out if URI Tokens are not filled out correctly
			string action;
			int absEntry;
			ParseTokensForPost(out action, out absEntry);

			using (ObjectRunner or = Runner.GetObjectRunner(Language)) {

				switch(action) {
					case "insert":
						// The runner's returned entry overwrites -1, so an insert response shows
						// the created record.
						absEntry = or.InsertUOM(DataXML);
						break;

					case "update":
						// Update and delete report the entry taken from the URL.
						or.UpdateUOM(absEntry, DataXML);
						break;

					case "delete":
						or.DeleteUOM(absEntry);
						break;

					// Unknown actions are rejected only here, inside the runner's using block.
					default:
						throw new B1EnablerException(string.Format(INVALID_POST_URL_MESSAGE, RequestPath));
				}
			}

			// For example, POST uom/update/4 returns transactionId 4, action update, status
			// success.
			return string.Format("<uow><transactionId>{0}</transactionId><action>{1}</action><status>{2}</status><results/></uow>",
				absEntry,
				action.ToLower(),
				"success");
		}

		/// <summary>
		/// Tokens.Length 2 gives an action with entry -1. Length 3 needs an integer third token.
		/// Anything else raises an invalid-URL exception.
		/// </summary>
		private void ParseTokensForPost(out string action, out int absEntry) {
			switch(Tokens.Length) {
				case 2:
					// Good, we have enough to get going.
					action = Tokens[1].ToLower();
					absEntry = -1;
					break;
				case 3:
					// We can be pretty sure that we are doing an update, or delete.
					action = Tokens[1].ToLower();
					if(!int.TryParse(Tokens[2], out absEntry)) {
						throw new B1EnablerException(string.Format(INVALID_POST_URL_MESSAGE, RequestPath));
					}
					break;
				default:
					throw new B1EnablerException(string.Format(INVALID_POST_URL_MESSAGE, RequestPath));
			}
		}

		private string ProcessRequest_Get() {
			// Jump out if URI Tokens are not filled out correctly
			bool uriLengthIsAppropriate = Tokens.Length == 3;
			// The && guard keeps Tokens[1] from being indexed when the URL is shorter than three
			// tokens.
			bool getIsOnSecondToken = uriLengthIsAppropriate && Tokens[1].ToLower() == "get";
			int absEntry = -1;
			// Pre-set because TryParse may not run, and the compiler requires the variable to be
			// assigned.
			bool tokenThreeIsAbsEntry = uriLengthIsAppropriate && int.TryParse(Tokens[2], out absEntry);

			string resultUoM;
			// For example, uom/get/15 returns entry 15, while uom/get/x throws the GET format
			// message.
			if(getIsOnSecondToken && tokenThreeIsAbsEntry) {

				using (ObjectRunner objectRunner = Runner.GetObjectRunner(Language)) {
					resultUoM = objectRunner.GetUOMXml(absEntry);
				}
			}
			else {
				throw new B1EnablerException(string.Format(INVALID_GET_URL_MESSAGE, RequestPath));
			}

			return resultUoM;
		}

	}

}
