using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using B1ClientEnabler.Core.Data;
using B1ServerEnabler.Config;
using B1ServerEnabler.Processor;
using B1ServerEnabler.Utils.XSLT;
using log4net;
using System.Collections.Specialized;

namespace B1WebAPI.XSLT.BaseExtension
{
	/// <summary>
	/// Base for XSLT extension objects. EnablerCompany, when set, prefixes every request route.
	/// </summary>
	public abstract class BaseXSLTExtension : IXsltExtension
	{
		#region Variables
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#endregion
		#region Properties

		/// <summary>
		/// The Enabler Company
		/// </summary>
		public string EnablerCompany { get; set; }

		/// <summary>
		/// The namespace the XSLT calls the extension's functions under.
		/// </summary>
		public abstract string NamespaceUri { get; }
		#endregion
		#region Functions
		/// <summary>
		/// This function retrieves the List<T> from Enabler and provides the data back
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="company"></param>
		/// <returns></returns>
		protected List<T> LoadUDT<T>(string company) where T : BaseUDTClass, new()
		{
			var config = B1EnablerConfigManager.EnablerConfig;

			var udtName = typeof(T).Name;

			log.Debug("Loading UDT records for: " + udtName);

			// The route comes from the type name, so the class name must match the UDT name.
			// Example: Zeds_Mapper with company "C1" requests "C1/udt/Zeds_Mapper". Without a
			// company it requests "udt/Zeds_Mapper".
			List<T> retVal = UDTManager.DeserializeUDTObjectFromB1XML<T>(B1RequestFactory.GetRequest((string.IsNullOrEmpty(company)
																											? "udt/" + udtName
																											: company + "/udt/" + udtName) 
																											, new NameValueCollection(), "GET", null)
																											.ProcessRequest());

			log.Debug(string.Format("{0} records loaded from {1}", retVal.Count, udtName));
			return retVal;
		}
		#endregion
	}
}
