/*
 * Represents one row of a user-defined table and converts its in-memory list of grid settings to
 * and from XML. SerializeSettings builds an XDocument from GridSettings, and
 * DeserializeGridSettings parses XML of that shape to replace GridSettings, so the output of one
 * reads back in the other. Nothing in this class copies that XML into U_Z_SETTINGS or back.
 */
using B1WebClientAPI.DOL;
using B1WebClientAPI.DOL.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace B1OpportunityManager.DOL
{
    [UdtObjectAttribute(ElementName = "UDTEntry")]
    public class Z_OPPMAN_GRIDS : UdtObject
    {
        /// <summary>
        /// Starts with empty settings text and an empty list rather than null, so SerializeSettings
        /// works on a new object.
        /// </summary>
        public Z_OPPMAN_GRIDS()
        {
            U_Z_SETTINGS = string.Empty;
            GridSettings = new System.Collections.Generic.List<GridSetting>();
        }

        public override string UdtName { get { return "ZEDS_OPPMAN_GRIDS"; } }

        [UdtObjectColumn(IsReadOnly = true)]
        [UdtKey]
        public string Code { get; set; }
        [UdtObjectColumn()]
        public string U_Z_SETTINGS { get; set; }
        [UdtObjectColumn()]
        public string U_Z_DEFAULT { get; set; }
        [UdtObjectColumn()]
        public string U_Z_SPCODE { get; set; }
        [UdtObjectColumn()]
        public string U_Z_USERNAME { get; set; }
        [UdtObjectColumn()]
        public string U_Z_PAGEKEY { get; set; }
        [UdtObjectColumn()]
        public System.DateTime U_Z_DATEMOD { get; set; }
        /// <summary>
        /// Not marked as a column, so it exists only in memory until serialized.
        /// </summary>
        public List<GridSetting> GridSettings { get; set; }

        public const string SETTINGS_STR = "settingsmode";
        public const string SETTINGS_SESS = "ZED_customGridSettings";

        public XDocument SerializeSettings()
        {


            // With one setting whose GridName is grid1 and whose GridSettings is x, the result is
            // <GridSettings><GridSetting><grid1>x</grid1></GridSetting></GridSettings>. GridName
            // must be a valid XML name, or XElement throws.
            return new XDocument
                (
                    new XElement("GridSettings",
                                 (from a in GridSettings
                                  select new XElement("GridSetting",
                                                      new XElement(a.GridName, a.GridSettings)))
                                                  .ToArray())
                );
        }

        public void DeserializeGridSettings(string settingsXML)
        {
            XDocument doc = XDocument.Parse(settingsXML);
            var settings = new List<GridSetting>();
            // Single throws unless there is exactly one GridSettings element. The two Elements
            // steps go through each GridSetting wrapper to the grid element inside it, so the
            // example above reads back as grid1 with the value x.
            settings = (from a in doc.Descendants("GridSettings").Single().Elements().Elements()
                 select new GridSetting 
                 {
                     GridName = a.Name.ToString(),
                     GridSettings = a.Value
                 }).ToList();
            GridSettings = settings;
            return;
        }

        public class GridSetting
        {
            public string GridName { get; set; }
            public string GridSettings { get; set; }
        }
        
    }
}
