using System;
using System.Xml.Linq;

namespace B1ServerEnabler.Processor {
	/// <summary>
	/// The rest of BatchProcessor: the batch (&lt;Batch&gt;&lt;Action .../&gt;&lt;/Batch&gt;) runs through the
	/// query runner in one transaction; ResultXML holds its BatchResult, or the error.
	/// </summary>
	public partial class BatchProcessor {

		private void IterateOverBatch() {
			ResultXML = XElement.Parse(QueryRun.ProcessUDTBatchXML(BatchXMLString));
		}

		private void BatchFailedWithException(Exception ex) {
			ResultXML = new XElement("BatchResult", new XElement("error", ex.Message));
		}
	}
}
