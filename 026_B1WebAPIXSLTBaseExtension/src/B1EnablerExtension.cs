using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Globalization;
using log4net;
using B1ClientEnabler.Core.Data;
using B1ServerEnabler.Utils.XSLT;
using B1ServerEnabler.Processor;
using System.Collections.Specialized;
using B1ServerEnabler.Utils;
using System.Xml.Linq;
using B1ServerEnabler.Config;
using System.Web;

namespace B1WebAPI.XSLT.BaseExtension
{
	/// <summary>
	/// Enabler Specific extension class.  This class should be implemented for the various
	/// Enabler extension classes.  The implementation should contain any methods that are
	/// available in the XSLT.  An example would be to clone the enabler mapping table and have
	/// a function for LookupB1Value(...) and LookupExternalValue(...) that can be called
	/// 
	/// NOTE: TO AVOID ANY ISSUES - MAKE HELPER FUNCTIONS AS PUBLIC
	/// </summary>
	public class B1EnablerExtension : BaseXSLTExtension
	{
		#region Constants
		/// <summary>
		/// The one-argument Retry overload assigns this as the fail-to folder, so it reaches
		/// ChangeFolder like any other folder name.
		/// </summary>
		public const string FAILED_FOLDER = "**FAILED FOLDER**";

		private const string B1_MAPPERLIST_CACHEKEY = "B1.MapperList.";
		#endregion
		#region Variables
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private DateTime _messageReceivedTimestamp = DateTime.MinValue;
		/// <summary>
		/// Null means the mapping table has not been loaded yet.
		/// </summary>
		private List<Zeds_Mapper> _mappers = null;

		#endregion
		#region Properties

		/// <summary>
		/// The XSLT calls these functions under urn:zed.
		/// </summary>
		public override string NamespaceUri
		{
			get { return "urn:zed"; }
		}

		/// <summary>
		/// This field will set the folder that should be delivered.  If the Folder is not set
		/// the message will be delivered to the normal outbox
		/// </summary>
		public string ChangeFolder { get; set; }

		/// <summary>
		/// The field indicated the message when the message was inserted in the 
		/// outbox.  If set to min value - then this is the first time the message
		/// is being looked at/delivered.
		/// </summary>
		public DateTime MessageAgingTimestamp { get; set; }

		/// <summary>
		/// The field is used to indicate whether a message should be tried again later
		/// </summary>
		public bool AttemptRetry { get; set; }

		/// <summary>
		/// The field indicates the business one key that should be linked.  Certain business
		/// one document types can be linked directly.  An example is SalesDeliveryNotes will take the
		/// key of a sales order and create the direct link.  If the key does not exist or is not valid
		/// the delivery errors.
		/// 
		/// NOTE: In the Enabler process - the key should be a 2 piece key with the link.
		/// an example is T(13).d-6;T(17).d-187 - in this example d-6 is a sales order with
		/// a logkey of 187
		/// </summary>
		public string LinkedBusinessOneKey { get; set; }

		/// <summary>
		/// The field indicates if the current call has changed the destination folder
		/// </summary>
		public bool IsChangeFolderSet
		{
			get { return !string.IsNullOrWhiteSpace(ChangeFolder); }
		}

		/// <summary>
		/// Access to the B1 Mapper Table
		/// </summary>
		public List<Zeds_Mapper> Mappers
		{
			get
			{
				// The table is loaded once per instance, using whatever EnablerCompany holds at
				// first access. Changing EnablerCompany later does not reload it.
				if (_mappers == null)
				{
					_mappers = this.LoadUDT<Zeds_Mapper>(this.EnablerCompany);
				}

				return _mappers;
			}
		}
		#endregion
		#region XSLT Exposed Functions

		/// <summary>
		/// This is an XSLT underlying function.  This essentially calls the Property
		/// setter.
		/// </summary>
		/// <param name="newFolderName"></param>
		public void ChangeTargetFolder(string newFolderName)
		{
			ChangeFolder = newFolderName;
		}

		/// <summary>
		/// This function does the retry logic.  If message hasn't been tried - then
		/// we will try again
		/// 
		/// If the Timestamp is set - then we will wait numOfMinutesToAttemptRetries minutes
		/// and then try again.
		/// 
		/// After numOfMinutes has expired - then we will fail to the fail forlder in the enabler
		/// configuration.
		/// </summary>
		public void Retry(int numberOfMinutesToAttemptRetries)
		{
			Retry(numberOfMinutesToAttemptRetries, FAILED_FOLDER);
		}

		public void Retry(int numberOfMinutesToAttemptRetries, string failToFolderName)
		{
			// The MinValue test runs first, so AddMinutes is never called on MinValue, where a
			// negative count would throw. Example: stamped 10:00 with 30 minutes gives a retry at
			// 10:20 and a fail at 10:30 or later. Zero or negative minutes fail at once unless the
			// message is new. The stamp is compared with local DateTime.Now.
			if (MessageAgingTimestamp == DateTime.MinValue ||
				MessageAgingTimestamp.AddMinutes(numberOfMinutesToAttemptRetries) > DateTime.Now)
			{
				AttemptRetry = true;
			}
			else
			{
				// AttemptRetry is not cleared here, so a value set earlier on this instance stays
				// true.
				ChangeFolder = failToFolderName;
			}
		}

		/// <summary>
		/// This sets the Business One Document link that should be attempted
		/// when the message is added.
		/// </summary>
		/// <param name="keyValue"></param>
		public void UpdateMessageBusinessOneKey(string keyValue)
		{
			LinkedBusinessOneKey = keyValue;
		}

		/// <summary>
		/// This function searches the Mapping table and gets an External Value
		/// to return the B1 Value.  This will return emtpy string if their is no
		/// mapping found.
		/// </summary>
		/// <param name="mapperType"></param>
		/// <param name="externalValue"></param>
		/// <returns></returns>
		public string LookupB1Value(string mapperType, string externalValue)
		{
			// Mappers is read before the arguments are checked, so this loads the table even for
			// empty input.
			if (Mappers == null ||
				string.IsNullOrEmpty(mapperType) ||
				string.IsNullOrEmpty(externalValue))
				return string.Empty;

			// The match is case-insensitive and invariant. With duplicate rows, the first in table
			// order wins. Calling Equals on the argument lets rows with null columns simply not
			// match.
			var row = Mappers.Where(t => mapperType.Equals(t.MapEntryType, StringComparison.InvariantCultureIgnoreCase) &&
										externalValue.Equals(t.ExternalValue, StringComparison.InvariantCultureIgnoreCase))
							.FirstOrDefault();

			// A matching row returns B1Value as stored, which can be null rather than empty.
			if (row != null)
				return row.B1Value;

			return string.Empty;
		}

		/// <summary>
		/// This function searches the Mapping table and gets a B1 Value
		/// to return an External Value.  This will return empty string if their is no
		/// mapping found.
		/// </summary>
		/// <param name="mapperType"></param>
		/// <param name="b1Value"></param>
		/// <returns></returns>
		public string LookupExternalValue(string mapperType, string b1Value)
		{
			// The arguments are checked before Mappers, so empty input never triggers the table
			// load.
			if (string.IsNullOrEmpty(mapperType) ||
				string.IsNullOrEmpty(b1Value))
			{
				return string.Empty;
			}

			if (Mappers == null)
			{
				return string.Empty;
			}

			var row = Mappers.Where(t => mapperType.Equals(t.MapEntryType, StringComparison.InvariantCultureIgnoreCase) &&
										b1Value.Equals(t.B1Value, StringComparison.InvariantCultureIgnoreCase))
							.FirstOrDefault();

			if (row != null)
				return row.ExternalValue;

			return string.Empty;
		}

		public string RunB1Query(string queryString)
		{
			// Only this overload returns early on an empty query. No request is made.
			if (string.IsNullOrEmpty(queryString))
				return string.Empty;

			return RunB1Query(queryString, null);
		}

		/// <summary>
		/// This function returns the first column from an
		/// xml db query.  It ceates a Get Request to execute the query.
		/// 
		/// NOTE: This function is not optimized for mass query.  Each time this function
		/// is called a request is made.  This will be a slow performing function.
		/// 
		/// However - it is convenient if you only need to look up a small amount
		/// of information
		/// </summary>
		/// <param name="queryString"></param>
		/// <returns></returns>
		public string RunB1Query(string queryString, string columnName)
		{
			EnablerConfig enablerConfig = B1EnablerConfigManager.EnablerConfig;
			string companyString = string.IsNullOrEmpty(EnablerCompany)
											? string.Empty
											: EnablerCompany + "/";
			string url = string.Format("{0}query/{1}", companyString, queryString);
			string urlString = (enablerConfig.HttpHostSettings.Host.EndsWith("/") ? enablerConfig.HttpHostSettings.Host : enablerConfig.HttpHostSettings.Host + "/") + url;

			//Handle the query parameters
			Uri requestUri = new Uri(urlString);

			// The leading slash is dropped, the path is decoded, and the configured URLExtension
			// is cut off the end. Example: "C1/query/q1.xml" with ".xml" becomes "C1/query/q1".
			// The query path must end with that extension, and any path in the configured host
			// also lands in this route.
			var requestPath = HttpUtility.UrlDecode(requestUri.AbsolutePath.Substring(1));
			requestPath = requestPath.Substring(0, requestPath.Length - enablerConfig.URLExtension.Length);

			var queryParams = requestUri.Query;
			var qsCollection = HttpUtility.ParseQueryString(queryParams);

			//Run the query
			var request = B1RequestFactory.GetRequest(requestPath, qsCollection, "GET", null);

			var xDoc = XDocument.Parse(request.ProcessRequest());

			//Read the query
			string value = null;
			// With no column name, the first cell of the row with id "1" is used. Otherwise the
			// alias is first mapped to its column name.
			if (string.IsNullOrEmpty(columnName))
				//Get first cell regardless of name
				value = xDoc.Descendants("data")
							.Elements()
							.Where(x => x.Attribute("id").Value == "1")
							.Select(x => x.Elements().FirstOrDefault().Value)
							.FirstOrDefault();
				
			else
			{
				//Convert Alias to Original name
				var tagName = xDoc.Descendants("columns")
								.Elements()
								.Where(x => ((string)x.Attribute("alias")) == columnName)
								.Select(x => x.Attribute("name").Value)
								.FirstOrDefault();


				//Get first cell value from alias name
				value = xDoc.Descendants("data")
							.Elements()
							.Where(x => x.Attribute("id").Value == "1")
							.Select(x => (string)x.Elements(tagName).FirstOrDefault())
							.FirstOrDefault();
			}

			// A missing or empty cell comes back as an empty string, never null.
			if (!string.IsNullOrEmpty(value))
				return value;

			return string.Empty;
		}
		#endregion

		/// <summary>
		/// This function transforms a date based on the specified format.  This
		/// will either return the string in output format or it will return the
		/// value that was passed in.
		/// If for any reason the transform fails (the string is empty, or it
		/// can't transform the string) - the value passed in will be returned
		/// 
		/// To transform the format of the string - we are using the .Net Date
		/// Format conversion. - The acceptable formats, function, and examples are at:
		/// 
		/// https://msdn.microsoft.com/en-us/library/8kb3ddd4.aspx
		/// 
		/// Example of how to use format strings - to convert YYYYMMDD to DDMMYY you would
		/// specify
		/// dateString = 20161130
		/// inputFormat = yyyyMMdd
		/// outputFormat = ddMMyy
		/// </summary>
		/// <param name="dateString"></param>
		/// <param name="inputFormat"></param>
		/// <param name="outputFormat"></param>
		/// <returns></returns>
		public static string TransformDateFormat(string dateString, string inputFormat, string outputFormat)
		{
			DateTime dtValue;
			// Parsing is exact and invariant. On failure, including null input, the input is
			// returned unchanged. Example: "20161130" with yyyyMMdd and ddMMyy gives "301116".
			if (!DateTime.TryParseExact(dateString, inputFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtValue))
				return dateString;

			// outputFormat is spliced into a composite format, so it cannot contain braces.
			// Formatting uses the current thread culture.
			return string.Format("{0:"+outputFormat+"}", dtValue);
		}
	}
}
