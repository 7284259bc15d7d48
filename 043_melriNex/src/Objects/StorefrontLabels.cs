/*
 * Groups a template name with its list of label details, each holding a name, type, value and
 * comment.
 */
using System;
using System.Collections.Generic;

namespace melriNex.Objects
{
    public class StoreFrontLabels
    {
        public string Template { get; set; }
        public List<StoreFrontLabelDetails> Details { get; set; }

        public StoreFrontLabels()
        {
            // Details starts as an empty list so callers can add to it without a null check.
            this.Details = new List<StoreFrontLabelDetails>();
        }
    }

    public class StoreFrontLabelDetails
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
        public string Comment { get; set; }
    }
}
