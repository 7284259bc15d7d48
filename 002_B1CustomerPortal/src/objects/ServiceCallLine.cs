namespace B1CustomerPortal.objects
{
    /// <summary>
    /// One activity row of a service call's import document; ServiceCall joins the rows of its
    /// lines in order.
    /// </summary>
    public class ServiceCallLine
    {
        private const string LINE_XML = "<row><ActivityCode>{0}</ActivityCode></row>";

        public int ActivityCode { get; set; }

        public string ReturnFormattedXML()
        {
            return string.Format(LINE_XML, ActivityCode);
        }
    }
}
