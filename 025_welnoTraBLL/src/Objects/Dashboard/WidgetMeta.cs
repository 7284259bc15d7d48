using System.Collections.Generic;

namespace welnoTra.BLL.Objects.Dashboard
{
    /// <summary>
    /// One widget's settings, stored as JSON in the widget row's U_WidgetMeta.
    /// </summary>
    public class WidgetMeta
    {
        public string BaseQueryName { get; set; }
        public string DisplayName { get; set; }
        public List<WidgetEventSubscription> EventSubscriptions { get; set; }
        public bool EventSubscriptionsEnabled { get; set; }
        public string FilteredQueryName { get; set; }
        public string ID { get; set; }
        public string Name { get; set; }
        public string PreferredSize { get; set; }
        public string Type { get; set; }
        public string ViewName { get; set; }
        public List<WidgetParam> WidgetParams { get; set; }
        public List<int> AvailableSizes { get; set; }
    }

    /// <summary>
    /// A B1 object type and transaction type (A, U, D...) whose push events refresh the widget.
    /// </summary>
    public class WidgetEventSubscription
    {
        public int ObjectType { get; set; }
        public string TransactionType { get; set; }
    }

    public class WidgetParam
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public string Value { get; set; }
        public string DefaultValue { get; set; }
        public string DataType { get; set; }
        public List<WidgetParamChoice> Choices { get; set; }
    }

    public class WidgetParamChoice
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
