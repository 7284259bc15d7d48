/*
 * Template properties stored as name, value and type strings, plus a list that joins each item's
 * ToString output.
 */
using System;
using System.Collections.Generic;

namespace melriNex.Objects
{
    public class TemplatePropertyList : List<TemplateProperty>
    {
        public override string ToString()
        {
            string json = "";

            foreach (TemplateProperty property in this)
            {
                json += property.ToString();
            }

            return json;
        }
    }
    public class TemplateProperty
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Type { get; set; }

        /// <summary>
        /// This method lacks override, so the list, calling through a TemplateProperty reference,
        /// gets an empty string from each item; a call through an object reference reaches the
        /// inherited ToString instead.
        /// </summary>
        public string ToString()
        {
            return "";
        }
    }
}
