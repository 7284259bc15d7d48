using System;
using System.Linq;
using System.Reflection;
using log4net;

namespace B1ServerEnabler.Processor {
	/// <summary>
	/// Class to process Activity requests.
	/// </summary>
	public class ActivityRequest : B1Request {

		private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		private const string INVALID_POST_URL_MESSAGE = "POST URLs to ActivityRequest should have the format 'activity/{{update|delete}}/{{ActivityCode}}.aspx' or 'activity/insert.aspx'.  A URL of '{0}' was passed instead.";
		private const string INVALID_GET_URL_MESSAGE = "GET URLs to ActivityRequest should have the format 'activity/get/{{ActivityCode}}.aspx', ActivityCode as int.  A URL of '{0}' was passed instead.";

		/// <summary>
		/// Process the Activity request.  This request can be used to get the Activity record information, insert new Activity records, 
		/// delete existing Activity records, and update existing Activity records.
		/// 
		/// GET - Returns the Activity record information for the specified activity code.
		/// POST - Inserts / Updates / Deletes an activity record.
		/// 
		/// The input into this method is determined by the URL.  If it ends in 'get/{key}.aspx', it is a get request.  If it ends in
		/// 'insert.aspx' it is an insert.  If it ends in 'update/{key}.aspx' it is an UPDATE.   If it ends in 'delete/{key}.aspx' it is a DELETE.
		/// Delete and Update methods will use the third URL token as the key of the record.
		/// 
		/// * the __XML document must match the Activity document in SAP B1*
		/// </summary>
		/// <returns></returns>
		public override string ProcessRequest() {

			string result = null;

			if(HttpMethod == "GET") {
				if(Tokens.Length != 3 || !Tokens[1].Equals("get", StringComparison.InvariantCultureIgnoreCase)) {
					throw new B1EnablerException(string.Format(INVALID_GET_URL_MESSAGE, RequestPath));
				}

				int activityCode = -1;
				// A failed parse leaves 0, not -1, so a non-numeric code reaches the lookup as 0;
				// only a literal "-1" is rejected here.
				int.TryParse(Tokens[2], out activityCode);

				if(activityCode == -1) {
					throw new B1EnablerException(string.Format(INVALID_GET_URL_MESSAGE, RequestPath));
				}

				using(ObjectRunner or = Runner.GetObjectRunner(Language)) {
					result = or.GetActivityXml(activityCode);
				}
			}
			else if(HttpMethod == "POST") {
				if(Tokens.Length < 2) {
					throw new B1EnablerException(string.Format(INVALID_POST_URL_MESSAGE, RequestPath));
				}

				string requestType = Tokens[1];

				// Any error in a POST, including a bad URL, is logged and returned as a failure
				// uow document instead of being thrown to the caller.
				try {
					// Only "update" is matched without regard to case; "insert" and "delete" must
					// be lower case.
					if(requestType.Equals("update", StringComparison.InvariantCultureIgnoreCase)) {
						//We want to run an update.  Get the last value, from string to int32
						int activityCode = -1;
						// A two-token URL makes this index throw, which the catch below turns into
						// a failure response.
						int.TryParse(Tokens[2], out activityCode);

						if(activityCode == -1) {
							throw new B1EnablerException(string.Format(INVALID_POST_URL_MESSAGE, RequestPath));
						}

						using(ObjectRunner or = Runner.GetObjectRunner(Language)) {
							int transactionId = or.UpdateActivity(activityCode, DataXML);
							result = string.Format("<uow><transactionId>{0}</transactionId><action>{1}</action><status>{2}</status><results/></uow>",
								transactionId,
								"update",
								"success");
						}
					}
					else if(requestType.Equals("insert")) {

						using(ObjectRunner or = Runner.GetObjectRunner(Language)) {
							int transactionId = or.InsertActivity(DataXML);
							result = string.Format("<uow><transactionId>{0}</transactionId><action>{1}</action><status>{2}</status><results/></uow>",
								transactionId,
								"insert",
								"success");
						}
					}
					else if(requestType.Equals("delete")) {

						int activityCode = -1;
						int.TryParse(Tokens[2], out activityCode);

						if(activityCode == -1) {
							throw new B1EnablerException(string.Format(INVALID_POST_URL_MESSAGE, RequestPath));
						}

						using(ObjectRunner or = Runner.GetObjectRunner(Language)) {
							int transactionId = or.DeleteActivity(activityCode);
							result = string.Format("<uow><transactionId>{0}</transactionId><action>{1}</action><status>{2}</status><results/></uow>",
								transactionId,
								"delete",
								"success");
						}
					}
					else {
						throw new B1EnablerException(string.Format(INVALID_POST_URL_MESSAGE, RequestPath));
					}
				}
				catch(Exception e) {
					log.Error(e);
					// In the failure document the transactionId element holds the request type and
					// the status element holds the exception message.
					result = string.Format("<uow><transactionId>{0}</transactionId><action>{1}</action><status>{2}</status><results/></uow>",
								requestType,
								"failure",
								e.Message);
				}
			}
			else {
				throw new B1EnablerException("ActivityRequest doesn't support the '" + HttpMethod + "' HTTP Method");
			}

			return result;
		}
	}

}
