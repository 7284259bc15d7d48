/*
 * Mapper keyed by table and column that writes links for a value into an XmlWriter.
 */
using System.Xml;
using log4net;

namespace B1ServerEnabler.Mappers
{
	public interface ISchemaMapper
	{
		string TableName { get; set; }
		string ColumnName { get; set; }

		void ProcessLinks(XmlWriter writer, string dataVal, string language);
	}
}
