namespace B1ServerEnabler.Utils.DTO
{
    using System.Xml.Serialization;

    /// <summary>
    /// A B1 activity, in the Activity XML of the activities service.
    /// </summary>
    [XmlRoot("Activity")]
    public class SalesActivity : BaseSerializable<SalesActivity>
    {
        public int ActivityCode { get; set; }
    }
}
