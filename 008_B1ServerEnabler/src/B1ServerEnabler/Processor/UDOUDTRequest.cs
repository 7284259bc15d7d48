using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;

namespace B1ServerEnabler.Processor {
	/// <summary>
	/// Class to process UserDefined Object (UDO) List requests.
	/// 
	/// Returns the list of all UDO headers that are UDF enabled
	/// </summary>
	public class UDOUDTRequest : B1Request {

		private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Processes the UDO List request.  Returns the list of all UDO headers that are UDF enabled.
		/// </summary>
		/// <returns>String containing the XML information</returns>
		public override string ProcessRequest() {
			// Takes no URL tokens or body; only the language affects the result.
			return Runner.GetQueryRunner(Language).GetUDOUDTListXML();
		}
	}
}
