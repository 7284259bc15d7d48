using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using log4net;
using B1ServerEnabler.Util;

namespace B1ServerEnabler.Processor
{
	/// <summary>
	/// Turns a request path, <c>[{company}/]{token}/...</c> (FeedBasePath and URL extension already
	/// cut off), into the B1Request subclass that handles the token.
	/// </summary>
	public static class B1RequestFactory
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>The request type tokens and their handlers; tokens match exactly.</summary>
		private static readonly Dictionary<string, Type> REQUEST_TYPES = new Dictionary<string, Type>
		{
			{ "object", typeof(ObjectRequest) },
			{ "schema", typeof(SchemaRequest) },
			{ "query", typeof(QueryRequest) },
			{ "queries", typeof(QueryListRequest) },
			{ "queryscalar", typeof(QueryScalarRequest) },
			{ "objectgraph", typeof(ObjectGraphRequest) },
			{ "choices", typeof(ChoicesRequest) },
			{ "fieldmeta", typeof(FieldMetaRequest) },
			{ "udfmeta", typeof(UDFMetaRequest) },
			{ "udftables", typeof(UDFTablesRequest) },
			{ "udoudt", typeof(UDOUDTRequest) },
			{ "udt", typeof(UDTRequest) },
			{ "udo", typeof(UDORequest) },
			{ "uow", typeof(UOWRequest) },
			{ "batch", typeof(BatchRequest) },
			{ "transaction", typeof(TransactionRequest) },
			{ "messagequeue", typeof(MessageQueueRequest) },
			{ "message", typeof(MessageRequest) },
			{ "attachment", typeof(AttachmentRequest) },
			{ "itemprice", typeof(ItemPriceRequest) },
			{ "itempriceservice", typeof(ItemPriceServiceRequest) },
			{ "activity", typeof(ActivityRequest) },
			{ "timesheet", typeof(TimeSheetRequest) },
			{ "financialproject", typeof(FinancialProjectRequest) },
			{ "inventorycounting", typeof(InventoryCountingRequest) },
			{ "inventoryposting", typeof(InventoryPostingRequest) },
			{ "landedcost", typeof(LandedCostRequest) },
			{ "uom", typeof(UOMRequest) },
			{ "uomgroup", typeof(UOMGroupRequest) },
			{ "batchnumbersmasterdata", typeof(BatchNumbersMasterDataRequest) },
			{ "ojv", typeof(JournalVoucherRequest) },
			{ "user", typeof(UserRequest) },
			{ "license", typeof(LicenseRequest) },
			{ "sysinfo", typeof(SysInfoRequest) },
			{ "codeSet", typeof(CodeSetRequest) },
			{ "xml", typeof(XmlPassthruRequest) },
			{ "scripts", typeof(RetrieveSPandViewRequest) },
			{ "metadatainstaller", typeof(MetaDataInstallerRequest) },
			{ "metadatageneration", typeof(MetaDataGenerationRequest) },
		};

		/// <summary>The tokens a path may start with (after an optional company segment).</summary>
		public static readonly List<string> REQUEST_TYPE_TOKEN_LIST = new List<string>(REQUEST_TYPES.Keys);

		public static B1Request GetRequest(string requestPath, NameValueCollection queryString, string httpMethod, string postedData)
		{
			return GetRequest(requestPath, queryString, httpMethod, postedData, null, null);
		}

		/// <summary>
		/// Returns null when the path names no request type, so the request goes on to the site's
		/// own pages.
		/// </summary>
		public static B1Request GetRequest(string requestPath, NameValueCollection queryString, string httpMethod, string postedData, string acceptType, string contentType)
		{
			string[] segments = requestPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			string company = EnablerInterfaceUtility.ReturnCompanyName(requestPath);
			// The first segment is the company when the second is a request type token.
			int first = (segments.Length > 1 && !REQUEST_TYPE_TOKEN_LIST.Contains(segments[0]) && REQUEST_TYPE_TOKEN_LIST.Contains(segments[1])) ? 1 : 0;

			Type requestType;
			if (segments.Length <= first || !REQUEST_TYPES.TryGetValue(segments[first], out requestType))
			{
				return null;
			}

			B1Request request = (B1Request)Activator.CreateInstance(requestType, true);
			request.RequestPath = requestPath;
			request.Tokens = new string[segments.Length - first];
			Array.Copy(segments, first, request.Tokens, 0, request.Tokens.Length);
			request.Company = company;
			request.Runner = new RunnerFactory(company);
			request.HttpMethod = httpMethod;
			request.DataXML = postedData;
			request.Parameters = queryString == null ? new NameValueCollection() : new NameValueCollection(queryString);
			log.Debug("Request type " + requestType.Name + " for company " + company);
			return request;
		}
	}
}
