/*
 * Turns a column that holds an SAP Business One object key into link attributes on the current XML
 * element. The mapper is set up either through the full constructor or through its properties.
 * ProcessLinks then writes a link type and choices URL, and adds display and edit links only when
 * a value is present.
 */
using System;
using System.Xml;

namespace B1ServerEnabler.Mappers
{
  /// <summary>
  /// The default mapper will map Objects by using their corresponding ChoicesUrl as a Link
  /// </summary>
  public class ObjectSchemaMapper : ISchemaMapper
  {
    private string tableName;
    private string columnName;


    public ObjectSchemaMapper() {}

    public ObjectSchemaMapper(string tableName, string columnName, SAPbobsCOM.BoObjectTypes objectType, string choicesUrl)
    {
      this.tableName = tableName;
      this.columnName = columnName;
      this.objectType = objectType;
      this.choicesUrl = choicesUrl;
    }



    private SAPbobsCOM.BoObjectTypes objectType;
    public SAPbobsCOM.BoObjectTypes ObjectType { get { return objectType; } set { objectType = value; } }

    private string choicesUrl;
    public string ChoicesUrl {
      get
      {
         // A non-empty explicit URL wins. Otherwise the URL comes from the enum name, so a type
         // named X gives "/choices/X.aspx", and the zero-valued default type gives null.
         if (choicesUrl!= null && (!"".Equals(choicesUrl)))
            return choicesUrl;

        return objectType != default(SAPbobsCOM.BoObjectTypes) ? "/choices/" + ObjectType + ".aspx" : null;
        
        }
      set { choicesUrl = value; } 
    }
    public string ColumnName { get { return columnName; } set { columnName = value; } }
    public string TableName { get { return tableName; } set { tableName = value; } }

    /// <summary>
    /// Writes the link attributes for the object value.
    /// </summary>
    /// <param name="xw"></param>
    /// <param name="dataVal"></param>
    /// <param name="language"></param>
    public void ProcessLinks(XmlWriter xw, string dataVal, string language)
    {
      xw.WriteAttributeString("b1Link", "linkType", null, "object");
      xw.WriteAttributeString("b1Link", "choices", null, ChoicesUrl);

      // With a null or empty value, only the type and choices attributes are written.
      if (dataVal == null || "".Equals(dataVal))
        return;

      // For example, value "C1" with type X gives "/object/display/X/C1.aspx".
      string displayLink = "/object/display/" + ObjectType + "/" + dataVal + ".aspx";
      xw.WriteAttributeString("b1Link", "displayLink", null, displayLink);

      string editLink = "/object/edit/" + ObjectType + "/" + dataVal + ".aspx";
      xw.WriteAttributeString("b1Link", "editLink", null, editLink);

    }

  }
}
