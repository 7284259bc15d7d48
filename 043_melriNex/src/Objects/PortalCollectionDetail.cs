/*
 * Holds one line of a collection's detail rows. Constants name the matching SAP Business One
 * fields, and properties carry the values for those fields.
 */
using System;
using System.Collections.Generic;

namespace melriNex.Objects
{
    public class PortalCollectionDetail
    {
        /// <summary>
        /// LineId is a system field, and the rest carry the U_ prefix of user-defined fields;
        /// FlagAsRemove has no matching constant.
        /// </summary>
        public const string B1FIELD_LINEID = "LineId";
        public const string B1FIELD_WEBNAME = "U_WEBNAME";
        public const string B1FIELD_LANGUAGE = "U_LANGUAGE";
        public const string B1FIELD_HELPTEXT = "U_HELPTEXT";
        public const string B1FIELD_DESCRIPTION = "U_DESCRIPTION";
        public const string B1FIELD_IMAGE = "U_IMAGE";
        public const string B1FIELD_DISPLAYTEMPLATE = "U_DISPTEMPLATE";
        public const string B1FIELD_TEMPLATEPROPERTIES = "U_TEMPLATEPROPS";

        public int LineId { get; set; }
        public string WebName { get; set; }
        public string Language { get; set; }
        public string HelpText { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
        public string DisplayTemplate { get; set; }
        public Dictionary<string, Object> TemplateProperties { get; set; }
        public bool FlagAsRemove { get; set; }
    }
}
