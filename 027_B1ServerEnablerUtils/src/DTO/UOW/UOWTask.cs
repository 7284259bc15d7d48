namespace B1ServerEnabler.Utils.DTO.UOW
{
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// One step of a unit of work. Rawxml is the object's XML; on the wire it is the content of
    /// the TaskContent element.
    /// </summary>
    public class UOWTask
    {
        private static readonly Regex XmlDeclaration = new Regex(@"^\s*<\?xml[^>]*\?>");

        public UOWTask()
        {
        }

        public UOWTask(string rawxml, UOWTaskActionEnum action, UOWTaskTypeEnum taskType, string b1ObjectTypeName, string key)
        {
            Rawxml = rawxml;
            Action = action;
            TaskType = taskType;
            B1ObjectTypeName = b1ObjectTypeName;
            Key = key;
        }

        public UOWTaskTypeEnum TaskType { get; set; }
        public UOWTaskActionEnum Action { get; set; }
        public string Key { get; set; }
        public string B1ObjectTypeName { get; set; }

        [XmlIgnore]
        public string Rawxml { get; set; }

        [XmlAnyElement("TaskContent")]
        public XmlElement TaskContent
        {
            get
            {
                if (Rawxml == null) return null;
                XmlElement content = new XmlDocument().CreateElement("TaskContent");
                content.InnerXml = XmlDeclaration.Replace(Rawxml, string.Empty);
                return content;
            }
            set { Rawxml = value == null ? null : value.InnerXml; }
        }
    }
}
