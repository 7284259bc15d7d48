using System;
using System.Reflection;
using log4net;
using B1ServerEnabler.Util;

namespace B1ServerEnabler.Processor {
	/// <summary>
	/// Class to process SysInfo URL requests.
	/// 
	/// Returns the SAP B1 system information
	/// </summary>
	public class SysInfoRequest : B1Request {

		private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Processes the SysInfo request.  Returns the SAP B1 system information.
		/// </summary>
		/// <returns>String containing the XML information</returns>
		public override string ProcessRequest() {

			string result = "";

			// Only GET is accepted; the information is read for the session company connection.
			if (HttpMethod == "GET") {

				//Use session company when retrieving a SysInfoQuery
				SysInfoQuery sq = new SysInfoQuery(Runner.CurrentCompanyConnectionInfo);
				result = sq.GetInfoAsXML();

			}
			else {
				throw new B1EnablerException("SysInfoRequest doesn't support the '" + HttpMethod + "' HTTP Method");
			}

			return result;
		}
	}
}
