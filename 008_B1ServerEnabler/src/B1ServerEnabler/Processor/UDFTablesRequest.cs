using System;
using System.Reflection;
using log4net;

namespace B1ServerEnabler.Processor {
	/// <summary>
	/// Class to process UserDefined Field (UDF) Table list requests.
	/// 
	/// Returns the list of all document headers that are UDF enabled
	/// </summary>
	public class UDFTablesRequest : B1Request {

		private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Processes the UDF Table list request.  Returns a list of all 
		/// document headers that are UDF enabled.
		/// </summary>
		/// <returns>String containing the XML information</returns>
		public override string ProcessRequest() {
			// Takes no URL tokens or body; only the language affects the result.
			return Runner.GetQueryRunner(Language).GetUDFTableListXML();
		}
	}
}
