using System;
using System.Reflection;
using B1ServerEnabler.UOW;
using log4net;

namespace B1ServerEnabler.Processor
{
	/// <summary>
	/// Handles requests for B1 User Defined Objects, the closest ABAP comparison is transparent tables.
	/// UDOs are accessed via a unique name usually prefixed by a company code.
	/// </summary>
	/// <remarks>
	/// Valid URL Formats:
	/// [B1WebAPI]/*company*/udo/schema/{name}.aspx = Retrieve the schema for a UDO.
	/// [B1WebAPI]/*company*/udo/{name}.aspx = List records for a UDO
	/// [B1WebAPI]/*company*/udo/{name}.aspx?method=get&data={xmlfilter} = List records for a UDO
	/// [B1WebAPI]/*company*/udo/{name}/{id}.aspx = Retrieve values for a UDO record.
	/// </remarks>
	public class UDORequest : B1Request
	{
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private const string UPDATE_UDO_RESULT_XML = "<UDOEntryUpdate xmlns:b1Link=\"http://www.vendor.example/v1.0/b1Link\" b1Link:editLink=\"/udo/{0}/{1}.aspx\">" + 
													"<action>{2}</action>" +
													"<status>{3}</status>" + 
													"<statusReason>{4}</statusReason></UDOEntryUpdate>";

		private const string INSERT_UDO_RESULT_XML = "<UDOEntryUpdate xmlns:b1Link=\"http://www.vendor.example/v1.0/b1Link\" b1Link:editLink=\"/udo/{0}/{1}.aspx\">" + 
													"<key>{1}</key>" + 
													"<action>{2}</action>" + 
													"<status>{3}</status>" + 
													"<statusReason>{4}</statusReason></UDOEntryUpdate>";
		private const string UDO_STATUS_SUCCESS = "success";
		private const string UDO_STATUS_FAILURE = "failure";
		private const string UDO_ACTION_INSERT = "insert";
		private const string UDO_ACTION_UPDATE = "update";

		public override string ProcessRequest()
		{
			string xmlResult = null;

			// One token is the UDO collection: GET lists UDOs, POST installs UDO definitions from
			// the body, and any other method returns null.
			if (Tokens.Length == 1)
			{
				if (HttpMethod == "GET")
				{
					xmlResult = Runner.GetQueryRunner(Language).GetUDOListXML();
					log.Debug("GET " + base.RequestPath + " = Success");
				}
				else if (HttpMethod == "POST")
				{
					using (ObjectRunner runner = Runner.GetObjectRunner(Language))
					{
						try
						{
							// A successful install leaves xmlResult null, so the caller gets an
							// empty result.
							runner.InstallUserObjects(DataXML);
						}
						catch (Exception ex)
						{
							log.Error(ex);
							// "{na}" fills the key slot because no record exists; the result is
							// replaced by the rethrow, so only the log keeps the details.
							xmlResult = String.Format(INSERT_UDO_RESULT_XML, string.Empty,
							"{na}", UDO_ACTION_INSERT, UDO_STATUS_FAILURE, "<![CDATA[" + ex.GetType().ToString() + ":: " + ex.Message + ": " + ex.StackTrace + "]]>");
							throw ex;
						}
					}
				}
			}
			else if (Tokens.Length == 2)
			{
				// Two tokens: POST inserts a record into the named UDO, and GET returns that UDO's
				// schema, reached by the /udo/schema/{name} form.
				if (HttpMethod == "POST")
				{
					UnitOfWork uow = UnitOfWork.GetNewUnitOfWork(Company, Runner.GenerateConnectionString());
					string name = Tokens[1];

					try
					{
						// The returned ID becomes both the key and the editLink target in the
						// success XML.
						string id = uow.InsertUDOFromXML(DataXML, name);
						xmlResult = String.Format(INSERT_UDO_RESULT_XML, name, id, UDO_ACTION_INSERT, UDO_STATUS_SUCCESS, string.Empty);
						log.Debug("POST " + base.RequestPath + " = success");
					}
					catch (Exception ex)
					{
						log.Error(ex);
						// The failure path uses the update template, which has no key element,
						// although the action is reported as insert.
						xmlResult = String.Format(UPDATE_UDO_RESULT_XML, name,
							"{na}", UDO_ACTION_INSERT, UDO_STATUS_FAILURE, "<![CDATA[" + ex.GetType().ToString() + ":: " + ex.Message + ": " + ex.StackTrace + "]]>");
						throw ex;
					}
				}
				else if (HttpMethod == "GET") //retrieving a UDO records metadata structure
				{
					string udoName = Tokens[1];
					//code below added at June 7, 2011 to support /udo/schema/{udoname}.aspx
					using (ObjectRunner runner = Runner.GetObjectRunner(Language))
					{
						try
						{
							xmlResult = runner.GetUDOSchemaXML(udoName);
						}
						catch (Exception)
						{
							// Any schema lookup failure is reported as an unsupported URL, and the
							// original exception is dropped.
							throw new B1EnablerException("Unsupported udo schema  url of {" + RequestPath + "} was provided");
						}
					}
				}
				//$ [OPP-152] Reject delete requests to the base object - part 1 of 2, this is the object, part 2 in B1Enabler.Processor.RestRequest class
				else //For security assume anything that is not explicitly allowed is disallowed.
				{
					// Methods other than GET and POST, such as DELETE, are refused outright.
					throw new B1EnablerException("The UDO url of type {company}/udo/{udoname}.aspx  only supports inserts of new UDO instances which must be http POSTed");
				}
			}
			else if (Tokens.Length == 3)
			{
				// Three tokens address one record by its docEntry: GET reads it and POST updates
				// it from the body.
				string udoName = Tokens[1];
				string docEntry = Tokens[2];
				if (HttpMethod == "GET")
				{
					using (ObjectRunner runner = Runner.GetObjectRunner(Language))
					{
						xmlResult = runner.GetUDOXML(udoName, docEntry);
					}
				}
				else if (HttpMethod == "POST")
				{
					UnitOfWork uow = UnitOfWork.GetNewUnitOfWork(Company, Runner.GenerateConnectionString());
					try
					{
						uow.UpdateUDOFromXML(DataXML, udoName, docEntry);
						xmlResult = String.Format(UPDATE_UDO_RESULT_XML, udoName, docEntry,
							UDO_ACTION_UPDATE, UDO_STATUS_SUCCESS, string.Empty);
						log.Debug("POST " + base.RequestPath + " = success");
					}
					catch (Exception ex)
					{
						log.Error(ex);
						xmlResult = String.Format(UPDATE_UDO_RESULT_XML, udoName, docEntry,
							UDO_ACTION_UPDATE, UDO_STATUS_FAILURE, "<![CDATA[" + ex.GetType().ToString() + ":: " + ex.Message + ": " + ex.StackTrace + "]]>");
						throw ex;
					}
				}
				//$ [OPP-152] Reject delete requests to the base object - part 1 of 2, this is the object, part 2 in B1Enabler.Processor.RestRequest class
				else //For security assume anything that is not explicitly allowed is disallowed.
				{
					// Deletes are refused here as well, so no HTTP method removes a UDO record.
					throw new B1EnablerException("HTTP Method of " + HttpMethod + " is not support for UDOs.");
				}
			}
			else
			{
				// Four or more tokens are never valid for UDOs.
				throw new B1EnablerException("Unsupported udo url of {" + RequestPath + "} was provided");
			}

			return xmlResult;
		}

	}
}
