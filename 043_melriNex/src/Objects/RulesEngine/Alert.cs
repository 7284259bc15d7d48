using System.Xml.Serialization;

namespace B1WebAPI.WorkFlow.Common.RulesEngine.Result
{
    /// <summary>
    /// One business rule result: its summary, its details and its type (Error, Warning, ...).
    /// </summary>
    public class Alert
    {
        public string Message { get; set; }

        [XmlElement("MessageDetails")]
        public string Details { get; set; }

        public string AlertType { get; set; }
    }
}
