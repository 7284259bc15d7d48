/*
 * Turns a transaction request into a queued business-object insert or update, and reports the
 * outcome as a small XML status document. ProcessRequest reads the action from the second token,
 * the object type from the third and, for updates, the key from the fourth. It hands the posted
 * XML to a TransactionManager built for the request's company, and the identifier it returns fills
 * the transactionId. Failures are logged and rethrown, so callers get an exception rather than the
 * failure XML.
 */
using System;
using System.Reflection;
using log4net;
using B1ServerEnabler.UOW;

namespace B1ServerEnabler.Processor
{
	/// <summary>
	/// This class processes requests to the transaction endpoint which can be used to
	/// perform DI-API business object iteractions in batch.
	/// </summary>
	public class TransactionRequest : B1Request
	{
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		public const string TRANSACTION_INSERT_TOKEN = "insert";
		public const string TRANSACTION_UPDATE_TOKEN = "update";
		public const string TRANSACTION_DELETE_TOKEN = "delete";
		public const string TRANSACTION_PROCESS = "process";
		
		/// <summary>
		/// The slots are {0} the queue identifier, {1} the action token and {2} the status; the
		/// results element is always empty.
		/// </summary>
		public const string TRANSACTION_XML_TEMPLATE = "<transqueue><transactionId>{0}</transactionId><action>{1}</action><status>{2}</status><results/></transqueue>";
		public const string TRANSACTION_STATUS_SUCCESS = "success";
		public const string TRANSACTION_STATUS_FAILURE = "failure";
	
			public override string ProcessRequest()
			{
				string xmlResult = null;
				// Only "insert" and "update" are handled; "delete", "process" or any other action
				// is refused with an error.
				string transactionAction = Tokens[1];

				try
				{
					if (transactionAction == TRANSACTION_INSERT_TOKEN)
					{
						try
						{
							//{company}/transaction/insert/{transactionType}.aspx
							//eg. localhost:4102/8_600_D02_TEST/transaction/insert/Opportunity.aspx
							string transactionType = Tokens[2];
							log.Debug(transactionType);
							
							TransactionManager runner = new TransactionManager(Company);
							
							// An empty key is passed here, where the update branch passes the key
							// taken from the URL.
							string guid = runner.InsertObjectIntoMessageQueue(DataXML, transactionType, true, string.Empty, true);
							xmlResult = string.Format(TRANSACTION_XML_TEMPLATE, guid, transactionAction, TRANSACTION_STATUS_SUCCESS);

						}
						catch (Exception ex)
						{
							log.Error(ex);
							xmlResult = string.Format(TRANSACTION_XML_TEMPLATE, "", transactionAction, TRANSACTION_STATUS_FAILURE);
							throw ex;
						}
					}
					else if (transactionAction == TRANSACTION_UPDATE_TOKEN)
					{
						try
						{
							//{company}/transaction/update/{transactionType}/{key}.aspx
							//eg. localhost:4102/8_600_D02_TEST/transaction/update/Opportunity/15.aspx
							string transactionType = Tokens[2];
							// A URL without a fourth segment fails here, and that error is logged
							// and rethrown like any other.
							string actualKey = Tokens[3];
							log.Debug(transactionType);

							TransactionManager runner = new TransactionManager(Company);

							string guid = runner.InsertObjectIntoMessageQueue(DataXML, transactionType, true, actualKey, true);
							xmlResult = string.Format(TRANSACTION_XML_TEMPLATE, guid, transactionAction, TRANSACTION_STATUS_SUCCESS);

						}
						catch (Exception ex)
						{
							log.Error(ex);
							xmlResult = string.Format(TRANSACTION_XML_TEMPLATE, "", transactionAction, TRANSACTION_STATUS_FAILURE);
							throw ex;
						}
					}
					else
					{
						throw new B1EnablerException("TransactionRequest doesn't support the '" + transactionAction + "' action");
					}

				}
				catch (Exception ex)
				{
					// Errors already logged by the inner catches pass through here too, so they
					// are logged twice.
					log.Error(ex);
					xmlResult = string.Format(TRANSACTION_XML_TEMPLATE, "", transactionAction, TRANSACTION_STATUS_FAILURE);
					throw ex;
				}

				
				// Only reached on success, so the result always carries the success status and a
				// queue identifier.
				return xmlResult;
			}
	}
}
