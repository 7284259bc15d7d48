/*
 * Mapper addressed by parent XPath and child node name that adds links to B1 elements or handles
 * missing ones.
 */
using log4net;
using System.Xml;

namespace B1ServerEnabler.Mappers
{
	public interface IXPathMapper
	{
		string ParentXPath { get; set; }
		string ChildNodeName { get; set; }

		void ProcessLink(XmlElement b1Element, string language);
		void ProcessMissingLink(XmlDocument doc, XmlElement parentB1Element, string p);
	}
}
