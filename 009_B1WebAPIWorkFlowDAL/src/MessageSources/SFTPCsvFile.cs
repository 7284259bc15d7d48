/*
 * SFTP input treated as CSV content with a B1ObjectKeyColumn number; fetching always calls the
 * base overload with an empty string.
 */
using B1WebAPI.WorkFlow.DAL.Entity;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace B1WebAPI.WorkFlow.DAL.MessageSources
{
	public class SFTPCsvFile : SFTPBase, ICsvInput
	{
		public int B1ObjectKeyColumn { get; set; }

		protected override ContentType Content
		{
			get { return ContentType.Csv; }
		}

		protected override List<string> GetSourceMsgs()
		{
			return GetSourceMsgs(string.Empty);
		}
	}
}
