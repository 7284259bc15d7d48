/*
 * Queues an insert, update or delete of a business object in a workflow message queue and reports
 * the queued message as a small XML document. The action comes from token 1, the object type from
 * token 2, and a key and logon from later tokens. The request body XML is the object data. The
 * target folder and transaction type come from query parameters, with defaults when those are
 * blank. On success the XML holds the new message id and a success status. Any failure is logged
 * and the exception is rethrown to the caller.
 */
using System.Web; 
using System.Xml.Serialization;
using System;
using B1ServerEnabler.Utils.DTO;
using log4net;
using B1ServerEnabler.Utils;
using B1WebAPI.WorkFlow;

namespace B1ServerEnabler.Processor
{
	public class MessageQueueRequest : B1Request
	{
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		public const string TRANSACTION_INSERT_TOKEN = "insert";

		public const string TRANSACTION_UPDATE_TOKEN = "update";

		public const string TRANSACTION_DELETE_TOKEN = "delete";

		public const string TRANSACTION_PROCESS = "process";

		/// <summary>
		/// The placeholders take the message id, the action token and the status, and the results
		/// element is always left empty.
		/// </summary>
		public const string TRANSACTION_XML_TEMPLATE = "<messagequeue><messageid>{0}</messageid><action>{1}</action><status>{2}</status><results/></messagequeue>";

		public const string TRANSACTION_STATUS_SUCCESS = "success";

		public const string TRANSACTION_STATUS_FAILURE = "failure";

		private const string FOLDER_PARAM = "messagefolder";

		private const string DEFAULT_FOLDER = "INCOMING";

		private const string TRANSTYPE_PARAM = "transtype";

		public override string ProcessRequest()
		{
			string returnValue = null;
			
			// This is read before the try block so the catch handler can still name the action in
			// its failure XML.
			string sTransactionToken = Tokens[1];


			try
			{
				// A missing or whitespace-only folder parameter falls back to INCOMING.
				String sFolder = (!String.IsNullOrWhiteSpace(Parameters[FOLDER_PARAM]) ? Parameters[FOLDER_PARAM] : DEFAULT_FOLDER);

				String sObjectType = Tokens[2];
				String slogon = string.Empty;

				// INSERT
				if (sTransactionToken == TRANSACTION_INSERT_TOKEN)
				{
					try
					{
						log.Debug("Inserting " + sObjectType);

						WorkFlowMessageManager messageManager = new WorkFlowMessageManager(Company);

						// An insert defaults to transaction type "A" unless a transtype parameter
						// is supplied.
						String transType = (!String.IsNullOrWhiteSpace(Parameters[TRANSTYPE_PARAM]) ? Parameters[TRANSTYPE_PARAM] : "A");
						// For an insert the path is action/type/logon, so the logon sits at token
						// 3 and no key is read.
						slogon = Tokens[3];
						string messageId = messageManager.InsertObjectIntoMessageQueue(DataXML, sObjectType, string.Empty, string.Empty, sFolder, transType,slogon);

						returnValue = String.Format(
							TRANSACTION_XML_TEMPLATE,
							messageId, sTransactionToken, TRANSACTION_STATUS_SUCCESS);
					}
					catch(Exception e)
					{
						// The exception is logged here and rethrown, and the outer handler logs it
						// a second time.
						log.Error(e);

						returnValue = String.Format(
							TRANSACTION_XML_TEMPLATE,
							"", sTransactionToken, TRANSACTION_STATUS_FAILURE);
						throw e;
					}
				}
				// UPDATE, DELETE
				else if (sTransactionToken == TRANSACTION_UPDATE_TOKEN || sTransactionToken == TRANSACTION_DELETE_TOKEN)
				{
					try
					{
                        
						String transType;

                        // The default is "D" for delete and "U" for update, and a non-blank
                        // transtype parameter replaces it below.
                        if (sTransactionToken == TRANSACTION_DELETE_TOKEN)
                        {
                            transType = "D";
                        }
                        else   // update
                        {
                            transType = "U";
                        }


						// Update and delete need the key at token 3, with the logon following at
						// token 4.
						if (Tokens.Length <= 3)
						{
							throw new Exception("A key must be provided for an update/delete transaction!");
						}

						String sKeyValue = Tokens[3];

						log.Debug("Update/delete" + sObjectType + " with key of " + sKeyValue);

						WorkFlowMessageManager messageManager = new WorkFlowMessageManager(Company);

                        transType = (!String.IsNullOrWhiteSpace(Parameters[TRANSTYPE_PARAM]) ? Parameters[TRANSTYPE_PARAM] : transType);

                        slogon = Tokens[4];
						// The key goes in the fourth argument, where an insert passes an empty
						// string.
						string messageId = messageManager.InsertObjectIntoMessageQueue(DataXML, sObjectType, string.Empty, sKeyValue, sFolder, transType,slogon);

						returnValue = String.Format(
							TRANSACTION_XML_TEMPLATE,
							messageId, sTransactionToken, TRANSACTION_STATUS_SUCCESS);
					}
					catch (Exception e)
					{
						log.Error(e);
						returnValue = String.Format(
							TRANSACTION_XML_TEMPLATE,
							"", sTransactionToken, TRANSACTION_STATUS_FAILURE);
						throw e;

					}
				}
				else
				{
					// This is thrown inside the outer try, so it is also logged and rethrown by
					// the catch below.
					throw new B1EnablerException("MessageQueueRequest doesn't support the '" + sTransactionToken + "' action");
				}
				
			}
			catch (Exception e)
			{
				log.Error(e);
				returnValue = String.Format(
					TRANSACTION_XML_TEMPLATE,
					"", sTransactionToken, TRANSACTION_STATUS_FAILURE);
				throw e;
			}

			// An action other than insert, update or delete is refused above with an error.
			return returnValue;
		}
	}
}
