using B1ServerEnabler.UOW;
using log4net;
using System.Reflection;

namespace B1ServerEnabler.Processor
{
	/// <summary>
	/// Handles requests for user defined fielsds (UDFs), the SAP terminology for "custom fields".  Typically requests would be
	/// to return a list of UDFs and B1 Tables that support them.
	/// </summary>
	/// <remarks>
	/// Valid URLS are:
	/// [B1WebAPI]/*company*/udfmeta - to return a list of all defined UDFs for a particular company.
	/// [B1WebAPI]/*company*/udfmeta/*tablename* - supported table names dependant on B1 version
	/// [B1WebAPI]/*company*/udfmeta/*tablename*/*UDFField* - returns metadata for a particular UDF, in the context of a table.  
	/// This is useful for getting enums for a given state
	/// </remarks>
	public class UDFMetaRequest : B1Request
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public override string ProcessRequest()
		{
			IQueryRunner runner = Runner.GetQueryRunner(Language);

			string xmlResult = null;
			// Only table-level URLs are served; a bare /udfmeta is rejected even though a
			// company-wide listing is described above.
			if (Tokens.Length > 1)
			{
				string tableName = Tokens[1];
				if (Tokens.Length == 2)
				{
					//this is a request to return UDFs for a table.
					xmlResult = runner.GetUDFMetaXMLForB1Table(tableName);
				}
				else
				{
					// Tokens beyond the third are ignored.
					string udfField = Tokens[2];
					//this is a request to return meta data for a particular UDF in the context of a table
					xmlResult = runner.GetUDFMetaXMLForSpecificUDF(tableName, udfField);
				}
			}
			else
			{
				throw new B1EnablerException("Invalid URL.  '/udfmeta.aspx' is not supported.");
			}
			return xmlResult;
		}

	}
}
