using System.Xml.Serialization;

namespace B1WebAPI.WorkFlow.DAL
{
    /// <summary>
    /// A named value of a workflow action (Action/ActionParameters/Parameter in the workflow XML).
    /// </summary>
    public class Parameter
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }
}
