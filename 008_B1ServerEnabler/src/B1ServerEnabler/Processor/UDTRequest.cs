using System;
using System.Reflection;
using B1ServerEnabler.UOW;
using log4net;

namespace B1ServerEnabler.Processor
{
	/// <summary>
	/// Handles requests for user defined tables (UDTs), the SAP terminology for a custom-built table, typically 
	/// to be used as a form of UDF metadata.
	/// </summary>
	/// <remarks>
	/// Valid URLS are:
	/// [B1WebAPI]/{company}/udt.aspx - returns a list of user defined tables available for the company.
	/// [B1WebAPI]/{company}/udt/{tablename}.aspx - returns a list of rows in the table.
	/// [B1WebAPI]/{company}/udt/{tablename}/{key}.aspx - return the table row, based on its key.
	/// [B1WebAPI]/{company}/udt/schema/{tablename}.aspx - returns schema metadata for a particular table.
	/// </remarks>
	public class UDTRequest : B1Request
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public override string ProcessRequest()
		{
			string xmlResult = null;
			IQueryRunner runner = Runner.GetQueryRunner(Language);
			if (Tokens.Length == 1)
			{
				xmlResult = runner.GetUDTListXML();
			}
			else if (Tokens[1].Equals("Batch", StringComparison.InvariantCultureIgnoreCase))
			{
				//this is a bulk process request, which has to be a POST
				if (HttpMethod == "POST")
				{
					xmlResult = runner.ProcessUDTBatchXML(this.DataXML);
				}
				else
				{
					throw new B1EnablerException(string.Format("The {0} HTTP Method is not supported for UDT Batch processing.  Only POST is supported.", HttpMethod));
				}
			}
			else
			{
				string udt = Tokens[1];
				// The key is optional; the third token, when present, picks a single row.
				string id = Tokens.Length > 2 ? this.Tokens[2] : null;

				if (this.HttpMethod == "GET")
				{
					if (id == null)
					{
						xmlResult = runner.GetUDTRecordsXML(udt);
					}
					else
					{
						xmlResult = runner.GetUDTRecordXML(udt, id);
					}
				}
				else if (this.HttpMethod == "POST")
				{
					// An empty key in a POST means insert, a present key means update. Methods
					// other than GET and POST return null.
					if (id == null || id == string.Empty)
					{
						xmlResult = runner.InsertUDTRecordXML(udt, DataXML, "");
					}
					else
					{
						xmlResult = runner.UpdateUDTRecordXML(udt, id, DataXML);
					}
				}
			}
			return xmlResult;
		}

	}
}
