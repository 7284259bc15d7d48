namespace B1ServerEnabler.Utils.DTO
{
    public class UDFValidValue
    {
        public string Value { get; set; }
        public string Description { get; set; }
    }
}
