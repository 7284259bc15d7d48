using System.Collections.Generic;

namespace welnoTra.BLL.Objects.Dashboard
{
    /// <summary>
    /// A widget type's description, stored as JSON: its view, sizes and the parameters each
    /// widget of the type takes.
    /// </summary>
    public class WidgetType
    {
        public string Description { get; set; }
        public string ViewName { get; set; }
        public int PreferredSize { get; set; }
        public List<int> ValidSizes { get; set; }
        public string QueryRequirements { get; set; }
        public List<WidgetParamMeta> Params { get; set; }
    }

    public class WidgetParamMeta
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public string DefaultValue { get; set; }
        public string DataType { get; set; }
        public List<WidgetParamChoicesMeta> Choices { get; set; }
    }

    public class WidgetParamChoicesMeta
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
