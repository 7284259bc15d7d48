/*
 * Validates that a query runner and unit of work are set, parses the batch XML, keeps the raw text
 * and runs the batch inside a SQL connection scope. Any exception from the batch is passed to
 * BatchFailedWithException instead of propagating.
 */
using System;
using System.Xml.Linq;
using System.Data.SqlClient;
using Newtonsoft.Json.Linq;
using B1ServerEnabler.Utils.DTO;
using B1ServerEnabler.UOW;

namespace B1ServerEnabler.Processor {
	public partial class BatchProcessor {

		public QueryRunner QueryRun { get; set; }
		public UnitOfWork UOW { get; set; }
		public string BatchXMLString { get; set; }
		public XElement ResultXML { get; set; }

		public BatchProcessor(QueryRunner queryRunner, UnitOfWork uow) {
			QueryRun = queryRunner;
			UOW = uow;
		}

		public string ProcessBatchXML(string xml) {
			EnsureInitialized();

			// Parsing happens before the connection opens, so malformed XML throws to the caller
			// rather than reaching the failure handler.
			XDocument xmlBatch = XDocument.Parse(xml);
			BatchXMLString = xml;

			using (SqlConnection conn = new SqlConnection(QueryRun.ConnectionString)) {

				try {
					IterateOverBatch();
				}
				catch (Exception ex) {
					BatchFailedWithException(ex);

				}
			}

			// ResultXML must have been set by the batch or failure path, or this throws
			// NullReferenceException.
			return ResultXML.ToString();
		}

		private void EnsureInitialized() {
			if(QueryRun == null || UOW == null)
				throw new B1EnablerException("Attempted to use BatchProcessor without properly initializing it first.");
		}

	}
}
