/*
 * SFTP input treated as XML content with a B1ObjectKey attribute; fetching always calls the base
 * overload with an empty string.
 */
using B1WebAPI.WorkFlow.DAL.Entity;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace B1WebAPI.WorkFlow.DAL.MessageSources
{
	public class SFTPXmlFile : SFTPBase, IXmlInput
	{
		[XmlAttribute]
		public string B1ObjectKey { get; set; }

		protected override ContentType Content
		{
			get { return ContentType.Xml; }
		}

		protected override List<string> GetSourceMsgs()
		{
			return GetSourceMsgs(string.Empty);
		}
	}
}
